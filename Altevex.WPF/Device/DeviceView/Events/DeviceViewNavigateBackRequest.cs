using Prism.Events;

namespace Altevex.WPF.Device.DeviceView.Events
{
    /// <summary>
    /// An Event for when a request to navigate back was made.
    /// </summary>
    public class DeviceViewNavigateBackRequest : PubSubEvent
    {
    }
}
