using Prism.Events;

namespace Altevex.WPF.WpfApplication.UiEvents
{
    /// <summary>
    /// Raised when a device's active profile changed, carrying the device's configuration as the
    /// new profile left it.
    /// </summary>
    public class ProfileChangedUiEvent : PubSubEvent<ProfileChangedUiEventParameters>
    {
    }
}
