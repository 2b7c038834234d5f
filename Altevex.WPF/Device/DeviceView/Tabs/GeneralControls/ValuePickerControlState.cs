namespace Altevex.WPF.Device.DeviceView.Tabs.GeneralControls
{
    /// <summary>
    /// State of a setting's value picker.
    /// </summary>
    public enum ValuePickerControlState
    {
        /// <summary>
        /// The picker is shown and takes the input focus.
        /// </summary>
        ActiveFocus
    }
}
