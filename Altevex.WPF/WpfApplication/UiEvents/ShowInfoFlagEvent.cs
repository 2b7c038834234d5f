using Prism.Events;

namespace Altevex.WPF.WpfApplication.UiEvents
{
    /// <summary>
    /// Asks the notification bar to show an info flag.
    /// </summary>
    public class ShowInfoFlagEvent : PubSubEvent<InfoFlagDetails>
    {
    }
}
