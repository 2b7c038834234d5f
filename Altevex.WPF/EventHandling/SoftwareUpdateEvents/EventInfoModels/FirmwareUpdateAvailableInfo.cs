/*
 * Immutable event payload announcing firmware for one device: display name, download location, the
 * PID being updated and the device's static metadata. The firmware workflow compares DevicePid
 * with the metadata's normal and bootloader PIDs to choose its path.
 */
using System;
using Altevex.AltevexApplication.DeviceMetadata.Models;

namespace Altevex.WPF.EventHandling.SoftwareUpdateEvents.EventInfoModels
{
    public class FirmwareUpdateAvailableInfo : IUpdateNotificationUserEvent
    {
        public FirmwareUpdateAvailableInfo(string displayName, Uri location, string devicePid, StaticDeviceInformation deviceMetadata)
        {
            DisplayName = displayName;
            Location = location;
            DevicePid = devicePid;
            DeviceMetadata = deviceMetadata;
        }
        public string DisplayName { get; }
        public Uri Location { get; }
        public string DevicePid { get; }
        public StaticDeviceInformation DeviceMetadata { get; }
    }
}
