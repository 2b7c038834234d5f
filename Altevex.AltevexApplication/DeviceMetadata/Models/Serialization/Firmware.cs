namespace Altevex.AltevexApplication.DeviceMetadata.Models.Serialization
{
    /// <summary>
    /// Data about the firmware of a device
    /// </summary>
    public class Firmware
    {
        /// <summary>
        /// Gets or sets the path to the firmware dll
        /// </summary>
        public string DllPath { get; set; }
    }
}
