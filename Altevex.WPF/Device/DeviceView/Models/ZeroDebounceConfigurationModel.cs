using Altevex.WPF.Abstractions;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Models
{
    /// <summary>
    /// Zero debounce on/off. The copies leave this instance unchanged.
    /// </summary>
    public class ZeroDebounceConfigurationModel : BindableBase, IActivableConfigurationModel
    {
        /// <summary>
        /// Stands for a device without this setting.
        /// </summary>
        public static readonly ZeroDebounceConfigurationModel Invalid = new ZeroDebounceConfigurationModel();

        private bool _active;

        public ZeroDebounceConfigurationModel()
        {
        }

        public ZeroDebounceConfigurationModel(bool active)
        {
            _active = active;
        }

        public bool Active { get => _active; set => SetProperty(ref _active, value); }

        public IActivableConfigurationModel GetActivatedConfiguration() => new ZeroDebounceConfigurationModel(true);

        public IActivableConfigurationModel GetDeactivatedConfiguration() => new ZeroDebounceConfigurationModel(false);
    }
}
