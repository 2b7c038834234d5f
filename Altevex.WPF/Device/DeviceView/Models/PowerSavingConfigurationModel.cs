using Altevex.WPF.Abstractions;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Models
{
    /// <summary>
    /// Power saving on/off, with a custom menu.
    /// </summary>
    public class PowerSavingConfigurationModel : BindableBase, ICustomCapableConfigurationModel
    {
        /// <summary>
        /// Stands for a device without power saving.
        /// </summary>
        public static readonly PowerSavingConfigurationModel Invalid = new PowerSavingConfigurationModel();

        private bool _active;
        private bool _isCustomMenuOpenned;

        public bool Active { get => _active; set => SetProperty(ref _active, value); }

        public bool IsCustomMenuOpenned { get => _isCustomMenuOpenned; set => SetProperty(ref _isCustomMenuOpenned, value); }
    }
}
