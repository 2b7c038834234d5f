/*
 * Wraps an update-notification payload as an event object whose payload is set once in the
 * constructor.
 */
namespace Altevex.WPF.EventHandling.SoftwareUpdateEvents
{
    public class UserNotificationRequiredEvent
    {
        public UserNotificationRequiredEvent(IUpdateNotificationUserEvent payload)
        {
            Payload = payload;
        }

        public IUpdateNotificationUserEvent Payload { get; }
    }
}
