/*
 * Immutable request naming a device product id and the URI of an external driver to fetch.
 */
using System;

namespace Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Commands
{
    /// <summary>
    /// Send this command to download an new available driver for a given device.
    /// </summary>
    public class DownloadDeviceExternalDriverCommand
    {
        /// <summary>
        /// Neither argument is validated here; a null location or a blank pid is only caught when a
        /// download is attempted.
        /// </summary>
        public DownloadDeviceExternalDriverCommand(string devicePid, Uri location)
        {
            DevicePid = devicePid;
            Location = location;
        }

        /// <summary>
        /// Gets the device pid.
        /// </summary>
        /// <value>The device pid.</value>
        public string DevicePid { get; }

        /// <summary>
        /// Gets the location of the ext driver to download.
        /// </summary>
        /// <value>The driver location.</value>
        public Uri Location { get; }
    }
}
