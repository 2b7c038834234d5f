using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.GeneralControls
{
    /// <summary>
    /// Model of the selection box a settings page opens for a setting; the page hands it to its
    /// open-selection-box command.
    /// </summary>
    public class SelectionBoxControlModel : BindableBase
    {
    }
}
