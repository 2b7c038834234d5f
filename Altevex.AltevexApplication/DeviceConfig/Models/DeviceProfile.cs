using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models;
using Altevex.AltevexApplication.DeviceConfig.Lighting.Models;
using Altevex.SharedCore.Entities.MouseConfiguration;

namespace Altevex.AltevexApplication.DeviceConfig.Models
{
    /// <summary>
    /// The settings of a device's active profile: the family-specific settings (mouse, keyboard,
    /// headset, ...), the lighting and the key assignments. Any part may be null.
    /// </summary>
    public class DeviceProfile
    {
        public DeviceProfile(IDeviceSpecificConfiguration deviceFamilySettings, DeviceLightInformation lightSettings,
            KeyAssignmentSettings keyAssignmentSettings)
        {
            DeviceFamilySettings = deviceFamilySettings;
            LightSettings = lightSettings;
            KeyAssignmentSettings = keyAssignmentSettings;
        }

        public IDeviceSpecificConfiguration DeviceFamilySettings { get; }
        public DeviceLightInformation LightSettings { get; }
        public KeyAssignmentSettings KeyAssignmentSettings { get; }
    }
}
