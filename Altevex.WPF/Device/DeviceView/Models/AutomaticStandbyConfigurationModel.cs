/*
 * A bindable set of automatic standby settings. Each property goes through Prism's SetProperty,
 * which raises PropertyChanged only when the new value differs from the old one. The copy
 * constructor goes through those same setters, while the two-argument constructor writes the
 * fields directly and so raises nothing. Invalid is one static instance shared by every reference
 * to it.
 */
using Altevex.WPF.Abstractions;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Models
{
    /// <summary>
    /// Automatic standby: on/off, what stays awake, and the timer in minutes. The custom menu
    /// edits the details.
    /// </summary>
    public class AutomaticStandbyConfigurationModel : BindableBase, ICustomCapableConfigurationModel
    {
        /// <summary>
        /// Stands for a device without automatic standby.
        /// </summary>
        public static readonly AutomaticStandbyConfigurationModel Invalid = new AutomaticStandbyConfigurationModel(false, false);

        private bool _active;
        private bool _isCustomMenuOpenned;
        private bool _illuminationEnabled;
        private bool _sensorEnabled;
        private bool _secButtonsEnabled;
        private int _standbyTimer;

        public AutomaticStandbyConfigurationModel()
        {
        }

        /// <summary>
        /// Only these two fields are set. The other flags stay false and StandbyTimer stays 0.
        /// </summary>
        public AutomaticStandbyConfigurationModel(bool active, bool isCustomMenuOpenned)
        {
            _active = active;
            _isCustomMenuOpenned = isCustomMenuOpenned;
        }

        /// <summary>
        /// Copies every value of the given configuration.
        /// </summary>
        public AutomaticStandbyConfigurationModel(AutomaticStandbyConfigurationModel config)
        {
            // The copy is made through the setters, but the new object has no subscribers yet, so
            // no bound view reacts. A null config throws a NullReferenceException.
            Active = config.Active;
            IsCustomMenuOpenned = config.IsCustomMenuOpenned;
            IlluminationEnabled = config.IlluminationEnabled;
            SensorEnabled = config.SensorEnabled;
            SecButtonsEnabled = config.SecButtonsEnabled;
            StandbyTimer = config.StandbyTimer;
        }

        public bool Active { get => _active; set => SetProperty(ref _active, value); }

        public bool IsCustomMenuOpenned { get => _isCustomMenuOpenned; set => SetProperty(ref _isCustomMenuOpenned, value); }

        public bool IlluminationEnabled { get => _illuminationEnabled; set => SetProperty(ref _illuminationEnabled, value); }

        public bool SensorEnabled { get => _sensorEnabled; set => SetProperty(ref _sensorEnabled, value); }

        public bool SecButtonsEnabled { get => _secButtonsEnabled; set => SetProperty(ref _secButtonsEnabled, value); }

        /// <summary>
        /// Nothing here checks the range of StandbyTimer, so 0 or a negative value is stored as
        /// given.
        /// </summary>
        public int StandbyTimer { get => _standbyTimer; set => SetProperty(ref _standbyTimer, value); }
    }
}
