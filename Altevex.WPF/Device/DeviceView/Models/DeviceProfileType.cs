namespace Altevex.WPF.Device.DeviceView.Models
{
    /// <summary>
    /// Software profiles are stored by the application and found by id; hardware profiles live
    /// on the device and are found by slot.
    /// </summary>
    public enum DeviceProfileType
    {
        Software,
        Hardware
    }
}
