using Prism.Events;

namespace Altevex.WPF.WpfApplication.UiEvents
{
    /// <summary>
    /// Raised when the 3D device has reached its left/right shift position.
    /// </summary>
    public class Device3DShiftAnimationFinishedEvent : PubSubEvent
    {
    }
}
