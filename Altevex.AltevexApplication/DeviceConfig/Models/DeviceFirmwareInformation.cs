namespace Altevex.AltevexApplication.DeviceConfig.Models
{
    /// <summary>
    /// The firmware version running on a device, as text, and whether it is up to date.
    /// </summary>
    public class DeviceFirmwareInformation
    {
        public DeviceFirmwareState FirmwareState { get; set; }
        public string CurrentFirmwareVersion { get; set; }
    }
}
