using System;
using System.Threading.Tasks;
using MediatR;
using Altevex.AltevexApplication.DeviceConfig.Lighting;
using Altevex.AltevexApplication.DeviceConfig.Lighting.Models;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.WPF.Device.DeviceView.Models;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings
{
    /// <summary>
    /// View model for the lighting tab. It shows the light settings of the configuration passed on
    /// navigation and changes the light effect through the lighting configurator, reading the
    /// settings back after a change the device accepted.
    /// </summary>
    public class DeviceLightingConfigurationTabViewModel : BindableBase, INavigationAware, IJournalAware
    {
        private readonly ILightingConfigurator _lightingConfigurator;
        private readonly IMediator _mediator;

        private Guid _deviceId;
        private string _deviceName;
        private DeviceLightInformation _lightSettings;

        public DeviceLightingConfigurationTabViewModel(ILightingConfigurator lightingConfigurator, IMediator mediator)
        {
            _lightingConfigurator = lightingConfigurator;
            _mediator = mediator;
            ChangeLightEffectCommand = new DelegateCommand<LightEffectType?>(async effect => await ChangeLightEffect(effect));
        }

        public string DeviceName
        {
            get => _deviceName;
            set => SetProperty(ref _deviceName, value);
        }

        public DeviceLightInformation LightSettings
        {
            get => _lightSettings;
            set => SetProperty(ref _lightSettings, value);
        }

        public DelegateCommand<LightEffectType?> ChangeLightEffectCommand { get; }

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
                .Publish(new PageVisitNotification("DeviceLightingConfigurationTab", "DeviceConfigurationPage"))
                .ConfigureAwait(false);

            if (navigationContext.Parameters.TryGetValue<DeviceConfigurationUiModel>(
                "DeviceTabConfigurationParameter", out var deviceTabConfiguration) && deviceTabConfiguration != null)
            {
                _deviceId = deviceTabConfiguration.DeviceId;
                DeviceName = deviceTabConfiguration.Name?.FullName;
                LightSettings = deviceTabConfiguration.LightSettings;
            }
        }

        /// <summary>
        /// A failure is only reported as an error notification; the settings shown stay as they
        /// were.
        /// </summary>
        private async Task ChangeLightEffect(LightEffectType? effect)
        {
            if (!effect.HasValue)
            {
                return;
            }

            try
            {
                if (await _lightingConfigurator.ChangeLightEffectConfiguration(_deviceId, new LightEffectConfigurationChange(effect.Value)))
                {
                    LightSettings = await _lightingConfigurator.GetConfiguration(_deviceId);
                }
            }
            catch (Exception e)
            {
                await _mediator.Publish(new ErrorNotification(e.Message, e));
            }
        }

        public bool PersistInHistory() => false;
    }
}
