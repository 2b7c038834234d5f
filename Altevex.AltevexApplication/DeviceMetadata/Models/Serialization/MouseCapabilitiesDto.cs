namespace Altevex.AltevexApplication.DeviceMetadata.Models.Serialization
{
    /// <summary>
    /// DTO holding mouse-specific hardware capabilities
    /// </summary>
    public class MouseCapabilitiesDto
    {
        /// <summary>
        /// Gets or sets maximum sensor resolution in DPI
        /// </summary>
        public int DpiMax { get; set; }

        /// <summary>
        /// Gets or sets minimum sensor resolution in DPI
        /// </summary>
        public int DpiMin { get; set; }

        /// <summary>
        /// Gets or sets sensor DPI step width
        /// </summary>
        public int DpiStep { get; set; }

        /// <summary>
        /// Gets or sets array of available polling rates
        /// </summary>
        public int[] AvailablePollingrates { get; set; }
    }
}
