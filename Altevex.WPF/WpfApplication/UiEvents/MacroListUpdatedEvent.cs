using Prism.Events;

namespace Altevex.WPF.WpfApplication.UiEvents
{
    /// <summary>
    /// Raised after a macro was stored or removed, so macro lists reload.
    /// </summary>
    public class MacroListUpdatedEvent : PubSubEvent
    {
    }
}
