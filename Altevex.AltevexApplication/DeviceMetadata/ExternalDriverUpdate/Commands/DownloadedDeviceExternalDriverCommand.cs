/*
 * Immutable record of how an external driver download ended. It pairs the device product id with a
 * location on success or an error message on failure. Here the location is a plain string, unlike
 * the Uri in the download request, so it can hold whatever the downloader returned.
 */
namespace Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Commands
{
    /// <summary>
    /// Send this command to indicate the result of an external driver download.
    /// </summary>
    public class DownloadedDeviceExternalDriverCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadedDeviceExternalDriverCommand" /> class.
        /// </summary>
        /// <param name="devicePid">The device pid.</param>
        /// <param name="success">if set to <c>true</c> [success].</param>
        /// <param name="location">The location.</param>
        /// <param name="errorMessage">The error message.</param>
        public DownloadedDeviceExternalDriverCommand(string devicePid, bool success, string location, string errorMessage)
        {
            // All four values are stored as given. Nothing ties Success to whether Location or
            // ErrorMessage is set, so readers should check Success first.
            DevicePid = devicePid;
            Success = success;
            Location = location;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Gets the device pid.
        /// </summary>
        /// <value>The device pid.</value>
        public string DevicePid { get; }
        /// <summary>
        /// Gets a value indicating whether this <see cref="DownloadedDeviceExternalDriverCommand"/> is success.
        /// </summary>
        /// <value><c>true</c> if success; otherwise, <c>false</c>.</value>
        public bool Success { get; }
        /// <summary>
        /// Gets the location.
        /// </summary>
        /// <value>The location.</value>
        public string Location { get; }
        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; }
    }
}
