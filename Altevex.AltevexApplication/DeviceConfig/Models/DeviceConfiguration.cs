using System;
using System.Collections.Generic;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceProfiles;
using Altevex.SharedCore.Entities.DeviceState;
using Altevex.SharedCore.Entities.MouseConfiguration;
using Altevex.SharedCore.Entities.Serialization;

namespace Altevex.AltevexApplication.DeviceConfig.Models
{
    /// <summary>
    /// Everything the UI shows for one connected device: identity, images, the active profile's
    /// settings, capabilities, firmware, battery and connection state and the available profiles.
    /// </summary>
    public class DeviceConfiguration
    {
        public Guid DeviceId { get; set; }
        public string ProductId { get; set; }
        public DeviceName Name { get; set; }
        public DeviceImages DeviceImages { get; set; }
        public DeviceFamily Family { get; set; }
        public DeviceProfile DeviceProfile { get; set; }
        public DeviceCapabilityInformation DeviceCapabilities { get; set; }
        public DeviceFirmwareInformation FirmwareInformation { get; set; }
        public BatteryStatus BatteryStatus { get; set; }
        public ConnectionStatus ConnectionStatus { get; set; }

        /// <summary>
        /// Both lists start empty; a device has software profiles, hardware profile slots, or
        /// neither.
        /// </summary>
        public List<DeviceProfileReference> AvailableSoftwareProfiles { get; set; } = new List<DeviceProfileReference>();
        public List<DeviceHardwareProfileReference> AvailableHardwareProfiles { get; set; } = new List<DeviceHardwareProfileReference>();
    }
}
