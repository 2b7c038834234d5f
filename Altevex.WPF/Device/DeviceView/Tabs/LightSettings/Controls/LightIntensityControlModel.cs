using System;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    /// <summary>
    /// The light intensity control: a brightness share of the device maximum (0..1) and whether
    /// the lights are on. SetIntensity hands both to the intensity command.
    /// </summary>
    public class LightIntensityControlModel : BindableBase
    {
        private double _intensity;
        private bool _enabled;
        private DelegateCommand<IlluminationIntensity> _intensityChangeCommand;

        /// <summary>
        /// Kept within 0..1, so steps past either end stop there.
        /// </summary>
        public double Intensity
        {
            get => _intensity;
            set => SetProperty(ref _intensity, Math.Clamp(value, 0.0, 1.0));
        }

        public bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        public DelegateCommand<IlluminationIntensity> IntensityChangeCommand
        {
            get => _intensityChangeCommand;
            set => SetProperty(ref _intensityChangeCommand, value);
        }

        /// <summary>
        /// Sends the current intensity and on/off state; without a command the change stays in the
        /// model.
        /// </summary>
        public void SetIntensity()
        {
            IntensityChangeCommand?.Execute(new IlluminationIntensity(Intensity, Enabled));
        }
    }
}
