using Prism.Events;

namespace Altevex.WPF.WpfApplication.UiEvents.SettingChangedEvents
{
    /// <summary>
    /// Raised when a mouse switched its DPI level on the device.
    /// </summary>
    public class DpiLevelChangedUiEvent : PubSubEvent<DpiLevelChangedUiEventParameters>
    {
    }
}
