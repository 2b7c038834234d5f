/*
 * Turns hardware and software profile change notifications into a ProfileChangedUiEvent. Both
 * handlers load the device configuration from IAltevexApplication, map it with
 * ConfigViewModelFactory, and publish it tagged with the profile type. The hardware path first
 * resolves the device Guid from the Pid. The software path already has the DeviceId and also
 * recolors the device's 3D LED model before publishing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Altevex.AltevexApplication;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.AltevexApplication.Messaging.Models.SettingChanges;
using Altevex.SharedCore.Entities;
using LightingConfiguration = Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.WPF.Device.DeviceView.Factories;
using Altevex.WPF.Device.DeviceView.Models;
using Altevex.WPF.Wpf3d.Led;
using Altevex.WPF.WpfApplication.UiEvents;
using Prism.Events;

namespace Altevex.WPF.WpfApplication.CoreEvents
{
    public class
        ProfileChangedNotificationHandler : INotificationHandler<ProfileChangedNotification>,
        INotificationHandler<SoftwareProfileChangedNotification>
    {
        private readonly IDeviceStateCollection _deviceStateCollections;
        private readonly IAltevexApplication _altevexApplication;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDevice3DLedColorizerController _device3DLedColorizer;

        public ProfileChangedNotificationHandler(IDeviceStateCollection deviceStateCollections,
            IAltevexApplication altevexApplication, IEventAggregator eventAggregator,
            IDevice3DLedColorizerController device3DLedColorizer)
        {
            _deviceStateCollections = deviceStateCollections;
            _altevexApplication = altevexApplication;
            _eventAggregator = eventAggregator;
            _device3DLedColorizer = device3DLedColorizer;
        }


        /// <summary>
        /// Handles a hardware profile change, which identifies the device by Pid rather than Guid.
        /// </summary>
        public async Task Handle(ProfileChangedNotification notification, CancellationToken cancellationToken)
        {
            // The Pid must resolve to a known device; whatever the lookup throws propagates, since
            // nothing here catches it.
            var deviceGuid = _deviceStateCollections.GetGuidFromDevicePid(notification.Pid);

            var metaData = await _altevexApplication.GetDeviceConfiguration(deviceGuid);
            var uiProfileModel = ConfigViewModelFactory.MapToConfigurationModel(metaData);


            var profile = notification.Profile;


            // The published model comes from the freshly loaded configuration, tagged Hardware.
            _eventAggregator.GetEvent<ProfileChangedUiEvent>().Publish(
                new ProfileChangedUiEventParameters(uiProfileModel, DeviceProfileType.Hardware));
        }

        /// <summary>
        /// Handles a software profile change, which arrives with the device Guid.
        /// </summary>
        public async Task Handle(SoftwareProfileChangedNotification notification, CancellationToken cancellationToken)
        {
            var metaData = await _altevexApplication.GetDeviceConfiguration(notification.DeviceId);
            // The LEDs are recolored before the UI event is published, so subscribers see the
            // profile after the 3D model has been updated.
            SetDeviceLedColors(notification.DeviceId, metaData);

            var uiModel = ConfigViewModelFactory.MapToConfigurationModel(metaData);

            _eventAggregator.GetEvent<ProfileChangedUiEvent>().Publish(
                new ProfileChangedUiEventParameters(uiModel, DeviceProfileType.Software));
        }

        /// <summary>
        /// Picks one of three outcomes from the profile's lighting configuration: static Aimo
        /// colors, no change, or the custom per-LED colors.
        /// </summary>
        private void SetDeviceLedColors(Guid deviceId, Altevex.AltevexApplication.DeviceConfig.Models.DeviceConfiguration config)
        {
            // The Aimo check runs first, so Aimo mode gets static colors whatever the rest of the
            // configuration holds.
            if (config.DeviceProfile.LightSettings.Configuration.ConfiguredLightMode == LightingConfiguration.LightConfigMode.Aimo)
            {
                _device3DLedColorizer.SetStaticAimoColors(deviceId);
                return;
            }

            // NoConfig leaves the 3D model's current colors untouched.
            if (config.DeviceProfile.LightSettings.Configuration == LightingConfiguration.DeviceLightConfiguration.NoConfig)
            {
                return;
            }

            // All other modes read CustomLightSettings.LedColors, so that value must be set
            // whenever the configuration is neither Aimo nor NoConfig.
            _device3DLedColorizer.SetColors(
                deviceId,
                config.DeviceProfile.LightSettings.Configuration.CustomLightSettings.LedColors);
        }
    }
}
