using Prism.Commands;

namespace Altevex.WPF.Device.DeviceView.Tabs.GeneralControls
{
    /// <summary>
    /// A setting button whose state its container tracks: the button reports each change of its
    /// state through OnSettingStateChanged.
    /// </summary>
    public interface ISettingStateAwareModel
    {
        SettingState State { get; set; }

        ValuePickerControlState ValuePickerState { get; set; }

        DelegateCommand<ISettingStateAwareModel> OnSettingStateChanged { get; set; }
    }
}
