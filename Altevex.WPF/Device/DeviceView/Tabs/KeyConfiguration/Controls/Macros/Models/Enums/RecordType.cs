namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Models.Enums
{
    /// <summary>
    /// What a macro record holds: a key press or release, or the delay before the next record.
    /// </summary>
    public enum RecordType
    {
        Key,
        Delay
    }
}
