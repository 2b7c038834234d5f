namespace Altevex.AltevexApplication.DeviceMetadata.Models.Serialization
{
    using System.Collections.Generic;
    using System.Linq;
    using Altevex.AltevexApplication.DeviceMetadata.Models.Keyboard;
    using Altevex.SharedCore.Entities.KeyAssignment;
    using SharedCore.Entities.Serialization;

    /// <summary>
    /// The raw device data read from device_resources.json7.
    /// Additional data needed by Altevex are calculated in the DeviceResource entity.
    /// </summary>
    public class DeviceResourceDto
    {
        /// <summary>
        /// Gets or sets the version number of the structure of device_resources.json7
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Gets or sets the supported image version number
        /// </summary>
        public int SupportedImageVersion { get; set; }

        /// <summary>
        /// Gets or sets the supported platform DLL version number
        /// </summary>
        public int SupportedPlatformDllVersion { get; set; }

        /// <summary>
        /// Gets or sets the USB VID of device
        /// </summary>
        public string VID { get; set; }

        /// <summary>
        /// Gets or sets the USB PID of device
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// Gets or sets the PID of device's bootloader.
        /// Note Bootloader PIDs remain the same over devices within a series.
        /// </summary>
        public string BootloaderPid { get; set; }

        /// <summary>
        /// Gets or sets the display name of the device.
        /// This string is to be displayed to end users.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the name of the device split into name and suffix; may be missing, then
        /// DisplayName is used.
        /// </summary>
        public DeviceName DeviceName { get; set; }

        /// <summary>
        /// Gets or sets DTO holding external driver data
        /// </summary>
        public ExternalDriverDto ExternalDriver { get; set; }

        /// <summary>
        /// Gets or sets the device family (this usually subsumes dozens of actual product names)
        /// </summary>
        public string DeviceFamily { get; set; }

        /// <summary>
        /// Gets or sets the name of the device plugin dll that this device is to be driven by
        /// </summary>
        public string Dll { get; set; }

        /// <summary>
        /// Gets or sets DTO holding hardware capabilities which are mouse-specific
        /// </summary>
        public MouseCapabilitiesDto MouseCapabilities { get; set; }

        /// <summary>
        /// Gets or sets an object containing all display information for this device
        /// </summary>
        public IEnumerable<GenericDisplayData> DisplayData { get; set; }

        /// <summary>
        /// Gets a GenericDisplayData representation of this device's main display data
        /// </summary>
        public GenericDisplayData MainDisplayData => this.DisplayData.SingleOrDefault(d => d.Identifier == "Main");

        /// <summary>
        /// Gets or sets DTO holding hardware capabilities which are light-controller-specific
        /// </summary>
        public LightCapabilitiesDto LightCapabilities { get; set; }

        /// <summary>
        /// Gets or sets DTO holding hardware capabilities which are headset-specific
        /// </summary>
        public HeadsetCapabilitiesDto HeadsetCapabilities { get; set; }

        /// <summary>
        /// Gets or sets object containing all firmware-related information for this device
        /// </summary>
        public Firmware Firmware { get; set; }

        /// <summary>
        /// Gets or sets VID of dongle bootloader
        /// This property is ignored for wired devices.
        /// </summary>
        public string BootloaderVid { get; set; }

        /// <summary>
        /// Gets or sets PID of dongle
        /// This property is ignored for wired devices.
        /// </summary>
        public string DonglePid { get; set; }

        /// <summary>
        /// Gets or sets PID of dongle bootloader
        /// This property is ignored for wired devices.
        /// </summary>
        public string DongleBootloaderPid { get; set; }

        /// <summary>
        /// Gets or sets a collection of strings that describe this devices's capabilities (e.g. "DeviceCanDoOnboardMemory")
        /// </summary>
        public List<string> Capabilities { get; set; } = new ();

        /// <summary>
        /// Gets or sets a collection of strings that describe capabilities shared by this device's family
        /// </summary>
        public List<string> DeviceFamilyCapabilities { get; set; } = new ();

        /// <summary>
        /// Gets or sets a collection of links to resources that were too big to be included in
        /// the device resource file directly.
        /// </summary>
        public Dictionary<string, ResourceLink> ResourceLinks { get; set; } = new ();

        /// <summary>
        /// Gets or sets object detailing this device's keyboard layout
        /// </summary>
        public KeyboardLayout KeyboardLayout { get; set; }

        /// <summary>
        /// Gets or sets the keyboard layers available for this device.
        /// </summary>
        public List<ButtonLayers> AvailableLayers { get; set; }

        /// <summary>
        /// A dummy device which is to be served when no physical device has been attached, yet
        /// </summary>
        public static readonly DeviceResourceDto UnknownDevice = new ()
        {
            VID = "0000",
            PID = "0000",
            BootloaderPid = "0000",
            DisplayName = "Unknown",
            DeviceFamily = "Unknown",
            Dll = "Unknown",
            Capabilities = new List<string>(),
            DeviceFamilyCapabilities = new List<string>(),
            DisplayData = new List<GenericDisplayData>(),
        };
    }
}
