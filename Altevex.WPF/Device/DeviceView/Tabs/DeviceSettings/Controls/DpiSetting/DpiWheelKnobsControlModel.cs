using System.Collections.Generic;
using System.Linq;
using Altevex.WPF.Device.DeviceView.Models;
using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.DpiSetting
{
    /// <summary>
    /// One knob per DPI level on the dial. A knob sits at the angle of its value within the
    /// sensor's range (the dial turns the same angle per DPI, so the current level's knob meets
    /// the center line); picking a knob runs DpiKnobSelectedCommand with its level.
    /// </summary>
    public class DpiWheelKnobsControlModel : BindableBase
    {
        /// <summary>
        /// Degrees the dial spans from the lowest to the highest DPI value.
        /// </summary>
        private const double KnobRotationRange = 60;

        /// <summary>
        /// Hidden placeholder without levels.
        /// </summary>
        public static readonly DpiWheelKnobsControlModel Invalid = new DpiWheelKnobsControlModel(null)
        {
            IsVisible = false
        };

        private List<DpiLevelModel> _levels = new List<DpiLevelModel>();
        private List<double> _knobAngles = new List<double>();
        private bool _transition;
        private double _transitionMilliseconds;
        private bool _isVisible = true;

        public DpiWheelKnobsControlModel(DpiConfigurationModel dpiConfigurationModel)
        {
            UpdateConfiguration(dpiConfigurationModel);
        }

        public DelegateCommand<DpiLevelModel> DpiKnobSelectedCommand { get; set; }

        public List<DpiLevelModel> Levels
        {
            get => _levels;
            private set => SetProperty(ref _levels, value);
        }

        /// <summary>
        /// The angle of each knob on the dial, in the order of Levels.
        /// </summary>
        public List<double> KnobAngles
        {
            get => _knobAngles;
            private set => SetProperty(ref _knobAngles, value);
        }

        /// <summary>
        /// Whether the view animates the knobs to their new angles, and for how long.
        /// </summary>
        public bool Transition
        {
            get => _transition;
            private set => SetProperty(ref _transition, value);
        }

        public double TransitionMilliseconds
        {
            get => _transitionMilliseconds;
            private set => SetProperty(ref _transitionMilliseconds, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public void UpdateConfiguration(DpiConfigurationModel dpiConfigurationModel)
        {
            UpdateKnobsPosition(dpiConfigurationModel, false, 0);
        }

        public void UpdateKnobsPosition(DpiConfigurationModel dpiConfigurationModel, bool transition, double milliseconds)
        {
            var levels = dpiConfigurationModel?.Levels ?? new List<DpiLevelModel>();
            double range = (dpiConfigurationModel?.MaxValue ?? 0) - (dpiConfigurationModel?.MinValue ?? 0);
            if (range <= 0)
            {
                range = 0.1;
            }

            Transition = transition;
            TransitionMilliseconds = transition ? milliseconds : 0;
            Levels = levels.ToList();
            KnobAngles = levels
                .Select(level => (level.ValueX - dpiConfigurationModel.MinValue) / range * KnobRotationRange)
                .ToList();
        }
    }
}
