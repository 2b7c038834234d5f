using System;
using System.Collections.Generic;
using System.Linq;
using Altevex.AltevexApplication.DeviceConfig.Lighting.Models;
using Altevex.AltevexApplication.DeviceConfig.Models;
using Altevex.SharedCore.Entities.DeviceState;
using Altevex.SharedCore.Entities.MouseConfiguration;
using Altevex.SharedCore.Entities.Serialization;
using Altevex.WPF.Device.DeviceView.Tabs.GeneralControls;

namespace Altevex.WPF.Device.DeviceView.Models
{
    /// <summary>
    /// What every device page shows of one device: its identity and images, firmware, lighting
    /// and battery state, its profiles and capabilities, and its keys. Each device family adds its
    /// own settings in a subclass.
    /// </summary>
    public class DeviceConfigurationUiModel
    {
        public Guid DeviceId { get; set; }

        public DeviceName Name { get; set; }

        public DeviceImages DeviceImages { get; set; }

        public DeviceFirmwareInformation FirmwareInformation { get; set; }

        public DeviceLightInformation LightSettings { get; set; }

        public BatteryStatus BatteryStatus { get; set; }

        /// <summary>
        /// The active profile; null while the device reports none.
        /// </summary>
        public DeviceProfileUiModel DeviceProfile { get; set; }

        public IEnumerable<DeviceProfileUiModel> Profiles { get; set; } = Enumerable.Empty<DeviceProfileUiModel>();

        public DeviceCapabilityInformation DeviceCapabilities { get; set; }

        public List<DeviceKeyModel> DeviceKeys { get; } = new List<DeviceKeyModel>();
    }
}
