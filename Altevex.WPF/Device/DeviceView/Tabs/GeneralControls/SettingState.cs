namespace Altevex.WPF.Device.DeviceView.Tabs.GeneralControls
{
    /// <summary>
    /// State of a setting's button: idle, opened for editing, or holding a change that still has
    /// to be written to the device.
    /// </summary>
    public enum SettingState
    {
        Idle,
        Active,
        NeedsChangeToWrite
    }
}
