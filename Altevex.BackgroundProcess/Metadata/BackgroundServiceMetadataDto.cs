using System.Collections.Generic;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.Serialization;

namespace Altevex.BackgroundProcess.Metadata
{
    /// <summary>
    /// The part of a device's Device_*.json metadata that the background service reads. PIDs are
    /// four lowercase hex digits.
    /// </summary>
    public class BackgroundServiceMetadataDto
    {
        /// <summary>
        /// Gets or sets the version of the metadata; the highest version per PID wins.
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Gets or sets the version of the platform DLL folder (v{N}) the device is driven from.
        /// </summary>
        public int SupportedPlatformDllVersion { get; set; }

        /// <summary>
        /// Gets or sets the USB PID of the device.
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// Gets or sets the PID the device's settings and profiles are kept under.
        /// </summary>
        public string MainPid { get; set; }

        /// <summary>
        /// Gets or sets a second PID the device may be plugged in with.
        /// </summary>
        public string SecondaryPid { get; set; }

        /// <summary>
        /// Gets or sets the PID of the dongle of a wireless device.
        /// </summary>
        public string DonglePid { get; set; }

        /// <summary>
        /// Gets or sets the PID of the device's bootloader.
        /// </summary>
        public string BootloaderPid { get; set; }

        /// <summary>
        /// Gets or sets the name of the platform DLL that drives the device.
        /// </summary>
        public string Dll { get; set; }

        /// <summary>
        /// Gets or sets the device's family.
        /// </summary>
        public DeviceFamily DeviceFamily { get; set; }

        /// <summary>
        /// Gets or sets the device's display name.
        /// </summary>
        public DeviceName DeviceName { get; set; }

        /// <summary>
        /// Gets or sets what the device can do, e.g. "Wireless", "HardwareProfiles", "SoftwareProfiles".
        /// </summary>
        public List<string> Capabilities { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets the device's buttons; the background service only counts them.
        /// </summary>
        public List<object> Buttons { get; set; } = new List<object>();

        /// <summary>
        /// Gets or sets the headset block; null for other devices.
        /// </summary>
        public HeadsetCapabilitiesDto HeadsetCapabilities { get; set; }

        /// <summary>
        /// Gets or sets the light block.
        /// </summary>
        public LightCapabilitiesDto LightCapabilities { get; set; }

        /// <summary>
        /// Gets or sets the mouse block; null for other devices.
        /// </summary>
        public MouseCapabilitiesDto MouseCapabilities { get; set; }
    }
}
