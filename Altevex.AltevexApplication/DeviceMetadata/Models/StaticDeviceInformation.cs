using System;
using System.Collections.Generic;
using System.Linq;
using Altevex.AltevexApplication.DeviceMetadata.Models.Serialization;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.Serialization;

namespace Altevex.AltevexApplication.DeviceMetadata.Models;

/// <summary>
/// Catalogue entry of one device, built from its metadata file: names, identifiers, platform
/// library, display data and capabilities.
/// </summary>
public class StaticDeviceInformation
{
    public DeviceName DisplayName { get; set; }
    public int Version { get; set; }
    public int SupportedImageVersion { get; set; }
    public int SupportedPlatformDllVersion { get; set; }
    public DeviceFamily DeviceFamily { get; set; }
    public DeviceIdentifier DeviceIdentifier { get; set; }
    public HardwarePlatform HardwarePlatform { get; set; }
    public IEnumerable<DisplayData> DisplayData { get; set; }

    /// <summary>
    /// The display data with the "Main" identifier, or null when there is none.
    /// </summary>
    public DisplayData MainDisplayData => DisplayData?.SingleOrDefault(d => d.Identifier == MetadataJsonFieldNames.MainDisplayDataIdentifier);

    /// <summary>
    /// Folder of the device's images.
    /// </summary>
    public Uri DisplayDataPath { get; set; }
    public LightCapabilities LightCapabilities { get; set; }

    /// <summary>
    /// Family-specific information, e.g. StaticMouseInformation or StaticKeyboardInformation.
    /// </summary>
    public object DeviceCapabilities { get; set; }
    public ExternalDriver ExternalDriver { get; set; }
    public List<string> GenericCapabilities { get; } = new();

    /// <summary>
    /// A wireless device (capability "Wireless", as the background process reads it) runs on battery.
    /// </summary>
    public bool IsBatteryDevice => GenericCapabilities.Contains(Capabilities.Generic.Battery);

    /// <summary>
    /// Shared entry for a device without metadata; callers compare against it by reference.
    /// </summary>
    public static readonly StaticDeviceInformation UnknownDevice = new()
    {
        DisplayName = new DeviceName("Unknown", null),
        DeviceFamily = DeviceFamily.NoDevice,
        DeviceIdentifier = new DeviceIdentifier
        {
            VendorId = "0000",
            ProductId = "0000",
            BootloaderProductId = "0000"
        },
        DisplayData = new List<DisplayData>()
    };
}
