namespace Altevex.SharedCore.Abstractions
{
    public enum UsbDeviceChangeType
    {
        /// <summary>
        /// The values stay within one byte.
        /// </summary>
        Undefined = 0x00, // not used
        Removed = 0x01, // Device was removed
        Added = 0x02, // Device was added
        Modified = 0x03, // Device was modified
        /// <summary>
        /// Other names for the same changes.
        /// </summary>
        None = Undefined,
        deviceRemoved = Removed,
        deviceAdded = Added,
        Changed = Modified,
    }
}
