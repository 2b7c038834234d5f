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
    /// True when the pid is any of the four product ids of this device.
    /// </summary>
    public bool HasPid(string pid)
    {
        return pid == ProductId || pid == AssociatedProductId || pid == BootloaderProductId ||
               pid == AssociatedBootloaderProductId;
    }
}
