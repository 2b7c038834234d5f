using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    /// <summary>
    /// Model of the light picker of the custom light settings; the custom settings hold one while
    /// custom lighting is available (none in the disabled settings).
    /// </summary>
    public class LightPickerControlModel : BindableBase
    {
    }
}
