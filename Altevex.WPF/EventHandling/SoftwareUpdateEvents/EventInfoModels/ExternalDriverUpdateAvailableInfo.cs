/*
 * Immutable event payload announcing an external driver update: a display name, the download
 * location and the PID of the device it belongs to, all fixed at construction.
 */
using System;

namespace Altevex.WPF.EventHandling.SoftwareUpdateEvents.EventInfoModels
{
    public class ExternalDriverUpdateAvailableInfo : IUpdateNotificationUserEvent
    {
        public ExternalDriverUpdateAvailableInfo(string displayName, Uri location, string devicePid)
        {
            DisplayName = displayName;
            Location = location;
            DevicePid = devicePid;
        }

        public string DisplayName { get; }        
        public Uri Location { get; }
        public string DevicePid { get; }
    }
}
