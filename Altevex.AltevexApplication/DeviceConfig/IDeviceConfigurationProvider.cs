/*
 * Fetches configuration for a device by Guid: key assignments, keyboard, microphone and
 * family-specific settings, lighting, the current profile and hardware state. Three getters return
 * the shared IDeviceSpecificConfiguration type. The concrete object depends on the method, and for
 * GetDeviceFamilySettings also on the DeviceFamily passed. GetAimoConfiguration is keyed by a
 * theme Guid instead of a device.
 */
using System;
using System.Threading.Tasks;

using Altevex.AltevexApplication.ConfigureDevice.Profiles.Models;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models;
using Altevex.AltevexApplication.DeviceConfig.Lighting.Models;
using Altevex.AltevexApplication.DeviceConfig.Models;
using Altevex.AltevexApplication.Models;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceState;
using Altevex.SharedCore.Entities.MouseConfiguration;

namespace Altevex.AltevexApplication.DeviceConfig;

public interface IDeviceConfigurationProvider
{
    Task<KeyAssignmentSettings> GetKeyAssignmentSettings(Guid deviceId);
    Task<IDeviceSpecificConfiguration> GetKeyboardDeviceConfiguration(Guid deviceId);
    Task<AimoSceneModel> GetAimoConfiguration(Guid themeId);
    Task<IDeviceSpecificConfiguration> GetMicrophoneConfiguration(Guid deviceId);
    Task<IDeviceSpecificConfiguration> GetDeviceFamilySettings(Guid deviceId, DeviceFamily family);
    Task<DeviceLightInformation> GetLightConfiguration(Guid deviceId);
    Task<DeviceProfile> GetDeviceConfigurationProfile(Guid deviceId);
    Task<HardwareDeviceState> GetDeviceState(Guid deviceId);
}
