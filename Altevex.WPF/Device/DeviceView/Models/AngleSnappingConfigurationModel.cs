using Altevex.WPF.Abstractions;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Models
{
    /// <summary>
    /// Angle snapping on/off. The copies leave this instance unchanged.
    /// </summary>
    public class AngleSnappingConfigurationModel : BindableBase, IActivableConfigurationModel
    {
        /// <summary>
        /// Stands for a device without this setting.
        /// </summary>
        public static readonly AngleSnappingConfigurationModel Invalid = new AngleSnappingConfigurationModel();

        private bool _active;

        public AngleSnappingConfigurationModel()
        {
        }

        public AngleSnappingConfigurationModel(bool active)
        {
            _active = active;
        }

        public bool Active { get => _active; set => SetProperty(ref _active, value); }

        public IActivableConfigurationModel GetActivatedConfiguration() => new AngleSnappingConfigurationModel(true);

        public IActivableConfigurationModel GetDeactivatedConfiguration() => new AngleSnappingConfigurationModel(false);
    }
}
