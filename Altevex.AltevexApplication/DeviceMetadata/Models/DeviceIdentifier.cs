namespace Altevex.AltevexApplication.DeviceMetadata.Models;

/// <summary>
/// USB ids of a device: its own product id, its bootloader's, and those of the dongle it is paired
/// with (the associated ids; empty for wired devices).
/// </summary>
public class DeviceIdentifier
{
    public string VendorId { get; set; }
    public string ProductId { get; set; }
    public string BootloaderVendorId { get; set; }
    public string BootloaderProductId { get; set; }
    public string AssociatedProductId { get; set; }
    public string AssociatedBootloaderProductId { get; set; }

    /// <summary>
    /// True when the pid is the device's own or its dongle's product id (not a bootloader's).
    /// </summary>
    public bool HasPid(string pid)
    {
        return pid == ProductId || pid == AssociatedProductId;
    }

    /// <summary>
    /// True when the pid is the bootloader product id of the device or of its dongle.
    /// </summary>
    public bool HasBootloaderPid(string pid)
    {
        return pid == BootloaderProductId || pid == AssociatedBootloaderProductId;
    }
}
