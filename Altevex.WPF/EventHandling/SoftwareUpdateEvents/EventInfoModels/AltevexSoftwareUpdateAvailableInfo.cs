using System;

namespace Altevex.WPF.EventHandling.SoftwareUpdateEvents.EventInfoModels
{
    public class AltevexSoftwareUpdateAvailableInfo : IUpdateNotificationUserEvent
    {
        /// <summary>
        /// The display name is always "Altevex"; only the version and download location vary.
        /// </summary>
        public AltevexSoftwareUpdateAvailableInfo(string version, Uri location)
        {
            DisplayName = "Altevex";
            Version = version;
            Location = location;
        }

        public string DisplayName { get; }
        public string Version { get; }
        public Uri Location { get; }
    }
}
