/*
 * Mutable settings holding an integer delay in milliseconds and a dispatcher flag.
 */
namespace Altevex.WPF.EventHandling.SoftwareUpdateEvents.Services.Configuration
{
    public class UiNotificationServiceOptions
    {
        public int NotificationStartupDelayMs { get; set; }
        public bool UseAppDispatcher { get; set; }
    }
}
