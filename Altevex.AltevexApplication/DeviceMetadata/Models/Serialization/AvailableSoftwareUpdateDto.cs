namespace Altevex.AltevexApplication.DeviceMetadata.Models.Serialization
{
    /// <summary>
    /// The newest application release the content service offers: its version string and download
    /// location.
    /// </summary>
    public class AvailableSoftwareUpdateDto
    {
        /// <summary>
        /// Gets or sets the version of the release (e.g. "1.2.3").
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the absolute URI of the release download.
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Served when there is no release to offer; callers compare against it by reference.
        /// </summary>
        public static readonly AvailableSoftwareUpdateDto NoUpdateAvailable = new ();
    }
}
