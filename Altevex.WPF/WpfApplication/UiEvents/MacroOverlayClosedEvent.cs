using Prism.Events;

namespace Altevex.WPF.WpfApplication.UiEvents
{
    /// <summary>
    /// Raised when the macro overlay is closed.
    /// </summary>
    public class MacroOverlayClosedEvent : PubSubEvent
    {
    }
}
