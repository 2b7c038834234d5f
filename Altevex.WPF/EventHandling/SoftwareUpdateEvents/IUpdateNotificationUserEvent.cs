/*
 * Contract for an update notification: a display name plus a Uri location.
 */
using System;

namespace Altevex.WPF.EventHandling.SoftwareUpdateEvents
{
    public interface IUpdateNotificationUserEvent
    {
        string DisplayName { get; }

        Uri Location { get; }
    }
}
