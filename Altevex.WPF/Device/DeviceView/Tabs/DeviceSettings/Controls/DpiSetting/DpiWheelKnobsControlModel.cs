using System.Collections.Generic;
using System.Linq;
using Altevex.WPF.Device.DeviceView.Models;
using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.DpiSetting
{
    /// <summary>
    /// One knob per DPI level on the dial; picking a knob runs DpiKnobSelectedCommand with its
    /// level.
    /// </summary>
    public class DpiWheelKnobsControlModel : BindableBase
    {
        /// <summary>
        /// Hidden placeholder without levels.
        /// </summary>
        public static readonly DpiWheelKnobsControlModel Invalid = new DpiWheelKnobsControlModel(null)
        {
            IsVisible = false
        };

        private List<DpiLevelModel> _levels = new List<DpiLevelModel>();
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

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public void UpdateConfiguration(DpiConfigurationModel dpiConfigurationModel)
        {
            UpdateKnobsPosition(dpiConfigurationModel, false, 0);
        }

        /// <summary>
        /// The view shows the knobs without animation, so the transition arguments of the
        /// wheel's calls are not used.
        /// </summary>
        public void UpdateKnobsPosition(DpiConfigurationModel dpiConfigurationModel, bool transition, double milliseconds)
        {
            Levels = (dpiConfigurationModel?.Levels ?? new List<DpiLevelModel>()).ToList();
        }
    }
}
