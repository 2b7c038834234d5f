/*
 * Layers fake devices and a fallback lighting scene over a real IAltevexApplication so there is
 * something to show without hardware. The constructor fills the mocked lists from
 * DeviceMockFactory only when the ShowFakeDevices option is on; otherwise they stay empty, while
 * the mocked scene is loaded either way. Each device call checks the id against the mocked
 * configurations. Mocked ids are answered from memory. Other ids go to the wrapped application,
 * and their configurations get placeholder values patched into missing parts before being
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Options;
using Altevex.AltevexApplication;
using Altevex.AltevexApplication.DeviceConfig.Headset.Models;
using Altevex.AltevexApplication.DeviceConfig.Models;
using Altevex.AltevexApplication.DeviceMetadata;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.AltevexApplication.Models;
using Altevex.AltevexApplication.QueryDevices;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceState;
using Altevex.SharedCore.Entities.MouseConfiguration.Configuration;
using Altevex.WPF.WpfApplication.Mocks.Factories;

namespace Altevex.WPF.WpfApplication.Mocks
{
    public class AltevexApplicationDecorator : IAltevexApplication
    {
        private readonly IAltevexApplication _application;
        private readonly IMediator _mediator;
        /// <summary>
        /// Overviews appended to every active profile; empty when fake devices are off, so
        /// GetActiveProfile then returns only real devices.
        /// </summary>
        private readonly List<DeviceOverview> _mockedDeviceOverviews;
        /// <summary>
        /// Backing store for IsMockedDevice, GetDeviceConfiguration and GetSetting; entries are
        /// looked up by DeviceId with Single, which throws if an id appears more than once.
        /// </summary>
        private readonly List<DeviceConfiguration> _mockedDeviceConfigurations;
        private readonly AimoSceneModel _mockedAimoScene;
        private readonly bool _showFakeDevices;

        public AltevexApplicationDecorator(IAltevexApplication application, IMediator mediator, IOptions<DeveloperModeConfiguration> devModeOptions)
        {
            _application = application;
            _mediator = mediator;
            // Read once here; changing the option later does not refill or clear the mocked lists.
            _showFakeDevices = devModeOptions.Value.ShowFakeDevices;

            if (_showFakeDevices)
            {
                _mockedDeviceOverviews = DeviceMockFactory.GetDeviceOverviews().ToList();
                _mockedDeviceConfigurations = DeviceMockFactory.GetDeviceConfigurations().ToList();
            }
            else
            {
                _mockedDeviceOverviews = new List<DeviceOverview>();
                _mockedDeviceConfigurations = new List<DeviceConfiguration>();
            }

            // Loaded regardless of the option, so GetActiveProfile can offer this scene whenever
            // the real profile has none.
            _mockedAimoScene = DeviceMockFactory.GetAimoScene();
        }

        public async Task<AltevexProfile> GetActiveProfile()
        {
            var realProfile = await _application.GetActiveProfile();
            // With no configured devices, a metadata resources request carrying an empty list is
            // sent through MediatR and awaited before the profile is built.
            if(realProfile.ConfiguredDevices.Count == 0) await _mediator.Send(new DeviceMetadataResourcesRequest(new List<string>()));
            // Building a new profile leaves the lists of the real one untouched. Example: 2 real
            // devices, no real scenes and 3 mocked overviews give 5 configured devices and the
            // single mocked scene.
            var altevexProfile = new AltevexProfile
            {
                ProfileName = realProfile.ProfileName
            };
            altevexProfile.ConfiguredDevices.AddRange(realProfile.ConfiguredDevices);
            // Real scenes are added here; the mocked scene is added below only when there are
            // none.
            altevexProfile.AvailableAimoScenes.AddRange(realProfile.AvailableAimoScenes);
            altevexProfile.ConfiguredDevices.AddRange(_mockedDeviceOverviews);
            if (!realProfile.AvailableAimoScenes.Any()) altevexProfile.AvailableAimoScenes.Add(_mockedAimoScene);
            return altevexProfile;
        }

        public async Task<DeviceConfiguration> GetDeviceConfiguration(Guid deviceId)
        {
            // Mocked ids never reach the wrapped application, and their configuration is returned
            // as stored, without the patching below.
            if (IsMockedDevice(deviceId))
                return _mockedDeviceConfigurations.Single(x => x.DeviceId == deviceId);

            var realDeviceCfg = await _application.GetDeviceConfiguration(deviceId);

            // The real configuration is changed in place, and the same instance is returned.
            return AttachMockedMissingConfigurationForRealDevice(realDeviceCfg);
        }
        
        /// <summary>
        /// Fills gaps in a real device configuration with placeholder data and adds key names for
        /// certain product ids. DeviceProfile must be non-null, because it is dereferenced without
        /// a check. Null firmware and battery data are replaced and set values are kept, except the
        /// custom light settings, whose name, colour and id are overwritten whenever they exist.
        /// </summary>
        private DeviceConfiguration AttachMockedMissingConfigurationForRealDevice(DeviceConfiguration realDeviceCfg)
        {
            if (realDeviceCfg.FirmwareInformation == null)
            {
                realDeviceCfg.FirmwareInformation = new DeviceFirmwareInformation
                {
                    CurrentFirmwareVersion = "12.07.3-ab",
                    FirmwareState = DeviceFirmwareState.UpToDate
                };
            }

            if (realDeviceCfg.BatteryStatus == null)
            {
                // Placeholder battery built from 0 and BatteryState.PluggedIn.
                realDeviceCfg.BatteryStatus = new BatteryStatus(0, BatteryState.PluggedIn);
            }

            if (realDeviceCfg.DeviceProfile.LightSettings != null)
            {
                if (realDeviceCfg.DeviceProfile.LightSettings.Configuration.CustomLightSettings != null)
                {
                    realDeviceCfg.DeviceProfile.LightSettings.Configuration.CustomLightSettings.Name = "Custom Light Settings";
                    realDeviceCfg.DeviceProfile.LightSettings.Configuration.CustomLightSettings.Color = 4278244095U;
                    realDeviceCfg.DeviceProfile.LightSettings.Configuration.CustomLightSettings.Id = 1;
                }

                if (realDeviceCfg.DeviceProfile.LightSettings.ConfigurationMetadata.AimoTheme == null)
                {
                    // Filled from a separate factory call, not from the _mockedAimoScene field.
                    realDeviceCfg.DeviceProfile.LightSettings.ConfigurationMetadata.AimoTheme = DeviceMockFactory.GetAimoScene();
                }
            }

            if (realDeviceCfg.DeviceProfile.DeviceFamilySettings is MouseConfiguration mouseSettings)
            {
                if (mouseSettings.ZeroDebounceConfiguration == null)
                {
                    // The programming guide specifies enabled by default.
                    mouseSettings.ZeroDebounceConfiguration = new ZeroDebounceConfiguration {Active = true};
                }

                // A mouse without polling rate data, or without its list of available rates, fails
                // the whole call with ArgumentException. By then ZeroDebounceConfiguration has
                // already been set on the instance.
                if (mouseSettings.PollingRateConfiguration == null)
                {
                    throw new ArgumentException("The polling rate should be retrieved from device cfg.");
                }

                if (mouseSettings.PollingRateConfiguration.AvailableRates == null)
                {
                    throw new ArgumentException("The available polling rate options should be available in the metadata.");
                }

                // To support mouse button re-mapping
                if (realDeviceCfg.ProductId == "2de1" || realDeviceCfg.ProductId == "2c88" || realDeviceCfg.ProductId == "2c92")
                {
                    // Key names are written into KeyAssignmentSettings for these three product ids
                    // only; other mice keep their settings as received.
                    DeviceMockFactory.SetDeviceKeyNamesForMouseDevice(realDeviceCfg.DeviceProfile.KeyAssignmentSettings);
                }
            }

            if (realDeviceCfg.DeviceProfile.DeviceFamilySettings is HeadsetConfiguration && realDeviceCfg.ProductId == "3a3d")
            {
                DeviceMockFactory.SetDeviceKeyNamesForHeadsetDevice(realDeviceCfg.DeviceProfile.KeyAssignmentSettings);
            }

            return realDeviceCfg;
        }

        /// <summary>
        /// The mocked scene is answered here; every other scene comes from the real application.
        /// </summary>
        public async Task<AimoSceneModel> GetAimoConfiguration(Guid themeId)
        {
            if (_mockedAimoScene != null && _mockedAimoScene.Id == themeId)
                return _mockedAimoScene;

            return await _application.GetAimoConfiguration(themeId);
        }

        /// <summary>
        /// Mocked devices answer from their in-memory mouse configuration, for the settings
        /// MockedDeviceConfigurator can change; real devices are asked through the application.
        /// </summary>
        public async Task<T> GetSetting<T>(Guid deviceId, SettingType settingType)
        {
            if (!IsMockedDevice(deviceId))
                return await _application.GetSetting<T>(deviceId, settingType);

            var configuration = _mockedDeviceConfigurations.Single(x => x.DeviceId == deviceId);
            // Only mouse family settings can be read; any other family throws
            // NotSupportedException naming the settings type.
            if (!(configuration.DeviceProfile.DeviceFamilySettings is MouseConfiguration mouseSettings))
                throw new NotSupportedException($"Settings of '{configuration.DeviceProfile.DeviceFamilySettings.GetType()}' are not supported for mocked devices.");

            object value;
            // The four setting types handled here are the same four that ConfigureMouse in
            // MockedDeviceConfigurator accepts; any other type throws.
            switch (settingType)
            {
                case SettingType.AngleSnapping:
                    value = mouseSettings.AngleSnappingConfiguration.Active;
                    break;
                case SettingType.BasePollingRate:
                    value = mouseSettings.PollingRateConfiguration.Rate;
                    break;
                case SettingType.SensorDpi:
                    value = mouseSettings.SensorDpi;
                    break;
                case SettingType.SensorDpiLevel:
                    value = mouseSettings.SensorDpi.Level;
                    break;
                default:
                    throw new NotSupportedException($"Setting of type '{settingType}' is not supported for mocked devices.");
            }

            // The value is boxed as object, so T must fit its runtime type. A value-type result
            // unboxes only to that exact type or its nullable form, and a mismatch throws
            // InvalidCastException.
            return (T)value;
        }

        private bool IsMockedDevice(Guid deviceId)
        {
            // Linear scan of the mocked configurations. With fake devices off the list is empty,
            // so every id counts as real and is forwarded.
            return _mockedDeviceConfigurations.Exists(x => x.DeviceId == deviceId);
        }
    }
}
