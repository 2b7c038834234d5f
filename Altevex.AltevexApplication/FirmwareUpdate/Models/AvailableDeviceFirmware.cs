/*
 * Immutable result of a latest-firmware lookup: the device PID, the offered version, its update
 * type and an optional download location, with a shared instance for when nothing is known.
 */
using System;

namespace Altevex.AltevexApplication.FirmwareUpdate.Models
{
    public class AvailableDeviceFirmware
    {
        /// <summary>
        /// Sentinel with an empty PID, version 0, Unknown type and a null location, which
        /// FirmwareVersionProvider returns when the server gives no answer.
        /// </summary>
        public static readonly AvailableDeviceFirmware Unknown = new AvailableDeviceFirmware(string.Empty, 0,FirmwareUpdateType.Unknown, updateLocation: null);

        public AvailableDeviceFirmware(string devicePid, int latestFirmwareVersion, FirmwareUpdateType updateType, Uri updateLocation)
        {
            DevicePid = devicePid;
            UpdateVersion = latestFirmwareVersion;
            UpdateType = updateType;
            FirmwareUpdateLocation = updateLocation;
        }

        public string DevicePid { get; }
        public int UpdateVersion { get; }
        public FirmwareUpdateType UpdateType { get; }

        public Uri FirmwareUpdateLocation { get; }
    }
}
