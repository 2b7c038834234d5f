/*
 * Runs the device lighting tab. OnNavigatedTo publishes a page visit, takes the device id and the
 * configuration from the navigation parameters, and hands the light information to
 * ShowLightSettings, which builds every control model again. The commands of those models all run
 * through Change. Change calls the configurator with the device id stored at navigation and, when
 * the call returns true, reads the configuration back and rebuilds the models, so the view always
 * shows what the device reports. Any exception along this path becomes an ErrorNotification
 * instead of escaping the command.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using MediatR;
using Altevex.AltevexApplication.DeviceConfig.Lighting;
using Altevex.AltevexApplication.DeviceConfig.Lighting.AimoLighting;
using Altevex.AltevexApplication.DeviceConfig.Lighting.Models;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.SharedCore.IPC.Contracts;
using Altevex.WPF.Abstractions;
using Altevex.WPF.Device.DeviceView.Models;
using Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings
{
    /// <summary>
    /// View model for the lighting tab. It builds the tab's control models from the light settings
    /// of the configuration passed on navigation; their commands change the effect, speed,
    /// intensity, colour and AIMO state through the lighting configurator, reading the settings
    /// back after a change the device accepted.
    /// </summary>
    public class DeviceLightingConfigurationTabViewModel : BindableBase, INavigationAware, IJournalAware
    {
        /// <summary>
        /// Every change method that Change runs returns Task&lt;bool&gt;. That result decides
        /// whether the settings are read back afterwards.
        /// </summary>
        private readonly ILightingConfigurator _lightingConfigurator;
        private readonly INavigationCoordinator _navigationCoordinator;
        private readonly IMediator _mediator;

        /// <summary>
        /// Set only in OnNavigatedTo. The command lambdas read it when they run, not when they are
        /// built. Without the navigation parameter it stays Guid.Empty and no models are built.
        /// </summary>
        private Guid _deviceId;
        private string _deviceName;
        private DeviceLightInformation _lightSettings;
        /// <summary>
        /// Unlike the other control models, this one is created on the first build and then reused
        /// on every rebuild.
        /// </summary>
        private HexInputControlModel _hexInput;
        private CustomLightsNameControlModel _customLightsName;
        private AimoLightSettingsModel _aimoLightSettings;
        private CustomLightSettingsControlModel _customLightSettings;
        private FlyoutTabsControlModel _flyoutTabs;
        private LightFXSpeedControlModel _lightFXSpeed;
        private LightIntensityControlModel _lightIntensity;

        public DeviceLightingConfigurationTabViewModel(ILightingConfigurator lightingConfigurator,
            INavigationCoordinator navigationCoordinator, IMediator mediator)
        {
            _lightingConfigurator = lightingConfigurator;
            _navigationCoordinator = navigationCoordinator;
            _mediator = mediator;
        }

        public string DeviceName
        {
            get => _deviceName;
            set => SetProperty(ref _deviceName, value);
        }

        /// <summary>
        /// ChangeLightColor and the catalogue command read this when they execute, so they see the
        /// configuration from the latest read-back.
        /// </summary>
        public DeviceLightInformation LightSettings
        {
            get => _lightSettings;
            set => SetProperty(ref _lightSettings, value);
        }

        public CustomLightsNameControlModel CustomLightsName
        {
            get => _customLightsName;
            set => SetProperty(ref _customLightsName, value);
        }

        public AimoLightSettingsModel AimoLightSettings
        {
            get => _aimoLightSettings;
            set => SetProperty(ref _aimoLightSettings, value);
        }

        public CustomLightSettingsControlModel CustomLightSettings
        {
            get => _customLightSettings;
            set => SetProperty(ref _customLightSettings, value);
        }

        /// <summary>
        /// The effects (LightFX) and the colour presets.
        /// </summary>
        public FlyoutTabsControlModel FlyoutTabs
        {
            get => _flyoutTabs;
            set => SetProperty(ref _flyoutTabs, value);
        }

        public LightFXSpeedControlModel LightFXSpeed
        {
            get => _lightFXSpeed;
            set => SetProperty(ref _lightFXSpeed, value);
        }

        public LightIntensityControlModel LightIntensity
        {
            get => _lightIntensity;
            set => SetProperty(ref _lightIntensity, value);
        }

        /// <summary>
        /// Each visit gets a fresh view model, built from the configuration it is given.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => false;

        /// <summary>
        /// Nothing is kept between visits, so there is nothing to save on leaving.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The notification is not awaited, so the tab is built without waiting for its
            // handlers to finish.
            _ = _mediator
                .Publish(new PageVisitNotification("DeviceLightingConfigurationTab", "DeviceConfigurationPage"))
                .ConfigureAwait(false);

            // If the parameter is missing or null, nothing is built and all the control models
            // stay null.
            if (navigationContext.Parameters.TryGetValue<DeviceConfigurationUiModel>(
                "DeviceTabConfigurationParameter", out var deviceTabConfiguration) && deviceTabConfiguration != null)
            {
                _deviceId = deviceTabConfiguration.DeviceId;
                // If Name is null, DeviceName becomes null as well.
                DeviceName = deviceTabConfiguration.Name?.FullName;
                ShowLightSettings(deviceTabConfiguration.LightSettings);
            }
        }

        /// <summary>
        /// Builds the control models from the light information. The solid colour is the first
        /// LED's; its text entry is made once and kept, so an edit in progress survives the
        /// read-back of the colours it sends.
        /// </summary>
        private void ShowLightSettings(DeviceLightInformation lightSettings)
        {
            LightSettings = lightSettings;
            // The effect, speed, colours and name all come from CustomLightSettings. The mode then
            // decides whether the custom or the AIMO view is shown as active.
            var settings = lightSettings.Configuration.CustomLightSettings;
            var mode = lightSettings.Configuration.ConfiguredLightMode;

            // The effect equal to settings.EffectType is marked active. Deactivating any effect
            // sets Static rather than removing the effect setting.
            var lightFX = new LightFXControlModel
            {
                AvailableEffects = settings.AvailableEffects.Select(type => new LightFXModel(type) { IsActive = type == settings.EffectType }).ToList(),
                SetCustomLightEffectCommand = new DelegateCommand<LightFXModel>(async effect => await ChangeLightEffect(effect.Type)),
                DeactivateCustomLightEffectCommand = new DelegateCommand<LightFXModel>(async _ => await ChangeLightEffect(LightEffectType.Static))
            };
            // This single instance is shared by FlyoutTabs and the solid colour model, so both
            // show the same presets.
            var defaultColors = new DefaultSolidColorsModel { AvailableColorPresets = lightSettings.ConfigurationMetadata.AvailableColorPresets };
            FlyoutTabs = new FlyoutTabsControlModel { LightFX = lightFX, DefaultColors = defaultColors };
            // Effect is null when no available effect matches EffectType. If the speed is null,
            // speed.Value throws inside Change, so the user gets an error notification and nothing
            // is sent.
            LightFXSpeed = new LightFXSpeedControlModel
            {
                Speed = settings.EffectSpeed,
                Effect = lightFX.AvailableEffects.FirstOrDefault(effect => effect.IsActive),
                SpeedChangeCommand = new DelegateCommand<double?>(async speed => await Change(() =>
                    _lightingConfigurator.ChangeEffectSpeedConfiguration(_deviceId, new LightEffectSpeedConfigurationChange(speed.Value)))),
                RemoveEffectCommand = new DelegateCommand(async () => await ChangeLightEffect(LightEffectType.Static))
            };
            // The IlluminationIntensity the control sends is passed on unchanged.
            LightIntensity = new LightIntensityControlModel
            {
                Intensity = lightSettings.Configuration.IlluminationIntensity.Value,
                Enabled = lightSettings.Configuration.IlluminationIntensity.Active,
                IntensityChangeCommand = new DelegateCommand<IlluminationIntensity>(async intensity => await Change(() =>
                    _lightingConfigurator.ChangeLightIntensityConfiguration(_deviceId, intensity)))
            };

            // Takes the colour of the LED with the lowest key. For example, with LEDs {2: red, 0:
            // blue} it picks LED 0, which is blue.
            var color = settings.LedColors.OrderBy(led => led.Key).Select(led => led.Value.Color).FirstOrDefault();
            // Each channel is written as two hex digits. For example, R=0x12, G=0xAB, B=0x05 gives
            // "#12AB05". Because of ??=, the initial text comes from the colour of the first build
            // only.
            _hexInput ??= new HexInputControlModel($"#{color.R:X2}{color.G:X2}{color.B:X2}", async hexColor => await ChangeLightColor(hexColor));
            // Without the capability, the shared Disabled model is used. Otherwise the custom view
            // is active only in CustomLight mode, and Color is the ARGB int reinterpreted as uint,
            // so opaque red becomes 0xFFFF0000.
            CustomLightSettings = !lightSettings.ConfigurationMetadata.HasCustomLightConfigurationCapabilitiy
                ? CustomLightSettingsControlModel.Disabled
                : new CustomLightSettingsControlModel
                {
                    IsActive = mode == LightConfigMode.CustomLight,
                    CustomLightEffectType = settings.EffectType,
                    CustomLightSolidColorsModel = new CustomLightSolidColorsModel
                    {
                        Color = (uint)color.ToArgb(),
                        DefaultSolidColorsModel = defaultColors,
                        HexInputModel = _hexInput
                    }
                };

            // Built through the constructor, so IsActive runs no command.
            AimoLightSettings = new AimoLightSettingsModel(mode == LightConfigMode.Aimo)
            {
                Name = lightSettings.ConfigurationMetadata.AimoTheme.Name,
                SwitchToAimoCommand = new DelegateCommand<bool?>(async active => await Change(async () =>
                {
                    // A null or false value switches AIMO off. The change is sent as a one-device
                    // list.
                    await _lightingConfigurator.ChangeAimoConfiguration(new List<Guid> { _deviceId },
                        new AimoConfiguration { Action = active == true ? EffectAction.On : EffectAction.Off });
                    // The lambda always returns true, so every AIMO switch that does not throw is
                    // followed by a read-back.
                    return true;
                })),
                OpenAimoCatalogueCommand = new DelegateCommand(() =>
                    _navigationCoordinator.NavigateToAimoCataloguePage(LightSettings.ConfigurationMetadata.AimoTheme))
            };
            // The name shown for the custom light settings, taken from settings.Name.
            CustomLightsName = new CustomLightsNameControlModel { Name = settings.Name };
        }

        /// <summary>
        /// Both deactivate commands pass LightEffectType.Static. Any other type comes from the
        /// chosen LightFXModel.
        /// </summary>
        private Task ChangeLightEffect(LightEffectType effect) =>
            Change(() => _lightingConfigurator.ChangeLightEffectConfiguration(_deviceId, new LightEffectConfigurationChange(effect)));

        /// <summary>
        /// Gives every LED of the device the colour ("#rrggbb").
        /// </summary>
        private Task ChangeLightColor(string hexColor) =>
            Change(() => _lightingConfigurator.ChangeLightColorConfiguration(_deviceId, new LightColorConfigurationChange(
                LightSettings.ConfigurationMetadata.Leds.Select(led => new LedColor(led.Number, ColorTranslator.FromHtml(hexColor))).ToList())));

        /// <summary>
        /// A failure is only reported as an error notification; the settings shown stay as they
        /// were.
        /// </summary>
        private async Task Change(Func<Task<bool>> change)
        {
            // The try block covers the read-back as well, so a failure in GetConfiguration is also
            // only reported.
            try
            {
                // A false result leaves every control model as it was, with no read-back.
                if (await change())
                {
                    // Rebuilding replaces every control model except _hexInput, so the views bind
                    // to new objects.
                    ShowLightSettings(await _lightingConfigurator.GetConfiguration(_deviceId));
                }
            }
            catch (Exception e)
            {
                // The message of the exception becomes the text of the notification, and the
                // exception itself is passed along with it.
                await _mediator.Publish(new ErrorNotification(e.Message, e));
            }
        }

        /// <summary>
        /// In Prism, returning false keeps this view out of the navigation journal.
        /// </summary>
        public bool PersistInHistory() => false;
    }
}
