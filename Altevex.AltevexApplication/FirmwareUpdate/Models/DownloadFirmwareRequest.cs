/*
 * Describes one firmware download: the URI to fetch the update from and the PID of the device it
 * belongs to.
 */
using System;

namespace Altevex.AltevexApplication.FirmwareUpdate.Models
{
    public class DownloadFirmwareRequest
    {
        public DownloadFirmwareRequest(Uri firmwareUpdateLocation, string devicePid)
        {
            FirmwareUpdateLocation = firmwareUpdateLocation;
            DevicePid = devicePid;
        }

        public Uri FirmwareUpdateLocation { get; }
        public string DevicePid { get; }
    }
}
