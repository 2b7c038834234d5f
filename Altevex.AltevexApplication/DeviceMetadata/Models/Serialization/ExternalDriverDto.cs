namespace Altevex.AltevexApplication.DeviceMetadata.Models.Serialization
{
    /// <summary>
    /// Data about how a device needs an external driver (e.g. the Tobii eye tracking driver)
    /// </summary>
    public class ExternalDriverDto
    {
        /// <summary>
        /// Gets or sets an identifier for the driver's vendor (e.g. "Tobii")
        /// </summary>
        public string Vendor { get; set; }

        /// <summary>
        /// Gets or sets a semantic version string (e.g. "1.2" or "2", etc.) describing the required version ranges.
        /// </summary>
        public string RequiredVendorVersion { get; set; }

        /// <summary>
        /// Gets or sets integral version number to be stored in device_resources.json7
        /// </summary>
        public int InternalVersion { get; set; }
    }
}
