using MediatR;
using Altevex.AltevexApplication.DeviceConfig.Keyboard;
using Altevex.AltevexApplication.DeviceConfig.Mouse;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.WPF.Device.DeviceView.Models;
using Altevex.Controls.Molecules;
using Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls;
using Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.DpiSetting;
using Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.KeyboardControls;
using Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings.Controls.MouseControls;
using Altevex.WPF.Device.DeviceView.Tabs.GeneralControls;
using Altevex.WPF.RxBus;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.Device.DeviceView.Tabs.DeviceSettings
{
    /// <summary>
    /// View model for the settings tab. It builds the settings of the device family from the
    /// configuration passed on navigation: a mouse's or keyboard's own settings, which write
    /// through their configurators, or the state every device shows; for a mouse also the DPI
    /// wheel, which writes through the change bus. It shows the info and settings boxes its
    /// settings open.
    /// </summary>
    public class DeviceSettingsConfigurationTabViewModel : BindableBase, INavigationAware, IJournalAware
    {
        private readonly IMouseConfigurator _mouseConfigurator;
        private readonly IKeyboardConfigurator _keyboardConfigurator;
        private readonly IMediator _mediator;
        private readonly IConfigurationChangeBus _configurationChangeBus;

        private SettingContainerControlModel _settingContainer;
        private DpiSettingWheelControlModel _dpiSettingWheel;
        private InfoBoxModel _infoBox;
        private ISettingsFlyoutControlModel _settingsBox;

        public DeviceSettingsConfigurationTabViewModel(IMouseConfigurator mouseConfigurator,
            IKeyboardConfigurator keyboardConfigurator, IMediator mediator, IConfigurationChangeBus configurationChangeBus)
        {
            _mouseConfigurator = mouseConfigurator;
            _keyboardConfigurator = keyboardConfigurator;
            _mediator = mediator;
            _configurationChangeBus = configurationChangeBus;
        }

        public SettingContainerControlModel SettingContainer
        {
            get => _settingContainer;
            set => SetProperty(ref _settingContainer, value);
        }

        /// <summary>
        /// A mouse's DPI wheel; the hidden placeholder for any other device or a mouse without DPI.
        /// </summary>
        public DpiSettingWheelControlModel DpiSettingWheel
        {
            get => _dpiSettingWheel;
            set => SetProperty(ref _dpiSettingWheel, value);
        }

        /// <summary>
        /// The info box a setting opened; null while none is open.
        /// </summary>
        public InfoBoxModel InfoBox
        {
            get => _infoBox;
            set => SetProperty(ref _infoBox, value);
        }

        /// <summary>
        /// The settings box (flyout) a setting opened; null while none is open.
        /// </summary>
        public ISettingsFlyoutControlModel SettingsBox
        {
            get => _settingsBox;
            set => SetProperty(ref _settingsBox, value);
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
                    SettingContainer = new MouseSettingsControlModel(mouse, _mouseConfigurator);
                    DpiSettingWheel = ReferenceEquals(mouse.DpiConfigurationOptions, DpiConfigurationModel.Invalid)
                        ? DpiSettingWheelControlModel.Invalid
                        : new DpiSettingWheelControlModel(mouse.DeviceId, mouse.DpiConfigurationOptions, _configurationChangeBus);
                    break;
                case KeyboardConfigurationModel keyboard:
                    SettingContainer = new KeyboardSettingsControlModel(keyboard, _keyboardConfigurator);
                    DpiSettingWheel = DpiSettingWheelControlModel.Invalid;
                    break;
                default:
                    SettingContainer = new SettingContainerControlModel(config);
                    DpiSettingWheel = DpiSettingWheelControlModel.Invalid;
                    break;
            }

            // The boxes a setting opens are shown by this tab; opening an info box with none
            // closes it.
            SettingContainer.OpenInfoBoxCommand = new DelegateCommand<InfoBoxModel>(box => InfoBox = box);
            SettingContainer.OpenSettingsBoxCommand = new DelegateCommand<ISettingsFlyoutControlModel>(box => SettingsBox = box);
            SettingContainer.CloseSettingsBoxCommand = new DelegateCommand(() => SettingsBox = null);
        }

        public bool PersistInHistory() => false;
    }
}
