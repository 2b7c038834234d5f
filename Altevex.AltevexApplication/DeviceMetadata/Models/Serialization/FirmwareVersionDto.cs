namespace Altevex.AltevexApplication.DeviceMetadata.Models.Serialization
{
    using System.Collections.Generic;
    using Altevex.AltevexApplication.FirmwareUpdate.Models;

    /// <summary>
    /// The raw version data read from firmware versions binary file.
    /// </summary>
    public class FirmwareVersionDto
    {
        /// <summary>
        /// Gets or sets the device for which this firmware version data is discribing the firmware update.
        /// </summary>
        public string DevicePid { get; set; }

        /// <summary>
        /// Gets or sets the version number.
        /// </summary>
        public int VersionNr { get; set; }

        /// <summary>
        /// Gets or sets the severity of the firmware version update.
        /// </summary>
        public FirmwareUpdateType Severity { get; set; }

        /// <summary>
        /// Gets or sets the change log for the different app versions for the given firmware version. Optional.
        /// </summary>
        public IList<FirmwareVersionChangeLogDto> ChangeLog { get; set; }

        /// <summary>
        /// Gets or sets the server location of the present firmware update.
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// A dummy version which is to be served when no firmware version data is available
        /// </summary>
        public static readonly FirmwareVersionDto UnknownVersion = new ()
        {
            DevicePid = "0000",
            VersionNr = 0,
            Severity = FirmwareUpdateType.Unknown,
            Location = string.Empty,
            ChangeLog = null,
        };
    }
}
