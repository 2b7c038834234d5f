namespace Altevex.AltevexApplication.DeviceMetadata.Models.Serialization
{
    /// <summary>
    /// Resource link wrapper
    /// </summary>
    public class ResourceLink
    {
        /// <summary>
        /// Gets or sets the resource version number
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Gets or sets the resource location for download
        /// </summary>
        public string Location { get; set; }
    }
}
