namespace Altevex.AltevexApplication.DeviceMetadata.Models.Serialization
{
    using Altevex.AltevexApplication.FirmwareUpdate.Models;

    /// <summary>
    /// The raw change log version data read from firmware versions binary file.
    /// </summary>
    public class FirmwareVersionChangeLogDto
    {
        /// <summary>
        /// Gets or sets the min app version for this change log.
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Gets or sets the severity of the firmware version update.
        /// </summary>
        public FirmwareUpdateType Severity { get; set; }

        /// <summary>
        /// Gets or sets the change log text itself, describing what has changed for this device version.
        /// </summary>
        public string Text { get; set; }
    }
}
