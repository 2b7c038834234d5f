using MediatR;
using Altevex.AltevexApplication.DeviceConfig.Keyboard;
using Altevex.AltevexApplication.DeviceConfig.Mouse;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.WPF.Device.DeviceView.Models;
using Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls;
using Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.KeyboardControls;
using Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.MouseControls;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings
{
    /// <summary>
    /// View model for the settings tab. It builds the settings of the device family from the
    /// configuration passed on navigation: a mouse's or keyboard's own settings, which write
    /// through their configurators, or the state every device shows.
    /// </summary>
    public class DeviceSettingsConfigurationTabViewModel : BindableBase, INavigationAware, IJournalAware
    {
        private readonly IMouseConfigurator _mouseConfigurator;
        private readonly IKeyboardConfigurator _keyboardConfigurator;
        private readonly IMediator _mediator;

        private SettingContainerControlModel _settingContainer;
        private MouseSettingsControlModel _mouseSettings;

        public DeviceSettingsConfigurationTabViewModel(IMouseConfigurator mouseConfigurator,
            IKeyboardConfigurator keyboardConfigurator, IMediator mediator)
        {
            _mouseConfigurator = mouseConfigurator;
            _keyboardConfigurator = keyboardConfigurator;
            _mediator = mediator;
        }

        public SettingContainerControlModel SettingContainer
        {
            get => _settingContainer;
            set => SetProperty(ref _settingContainer, value);
        }

        /// <summary>
        /// The container as mouse settings; null for any other device.
        /// </summary>
        public MouseSettingsControlModel MouseSettings
        {
            get => _mouseSettings;
            set => SetProperty(ref _mouseSettings, value);
        }

        /// <summary>
        /// Each visit gets a fresh view model, built from the configuration it is given.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => false;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _ = _mediator
                .Publish(new PageVisitNotification("DeviceSettingsConfigurationTab", "DeviceConfigurationPage"))
                .ConfigureAwait(false);

            if (navigationContext.Parameters.TryGetValue<DeviceConfigurationUiModel>(
                "DeviceTabConfigurationParameter", out var deviceTabConfiguration) && deviceTabConfiguration != null)
            {
                MapConfigurationToProps(deviceTabConfiguration);
            }
        }

        private void MapConfigurationToProps(DeviceConfigurationUiModel config)
        {
            switch (config)
            {
                case MouseConfigurationModel mouse:
                    MouseSettings = new MouseSettingsControlModel(mouse, _mouseConfigurator);
                    SettingContainer = MouseSettings;
                    break;
                case KeyboardConfigurationModel keyboard:
                    MouseSettings = null;
                    SettingContainer = new KeyboardSettingsControlModel(keyboard, _keyboardConfigurator);
                    break;
                default:
                    MouseSettings = null;
                    SettingContainer = new SettingContainerControlModel(config);
                    break;
            }
        }

        public bool PersistInHistory() => false;
    }
}
