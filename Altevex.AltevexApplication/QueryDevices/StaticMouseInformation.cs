/*
 * Static mouse data made of capability information and mouse capabilities, with a shared Invalid
 * instance.
 */
using Altevex.AltevexApplication.DeviceMetadata.Models;

namespace Altevex.AltevexApplication.QueryDevices
{
    public class StaticMouseInformation
    {
        public DeviceCapabilityInformation DeviceCapabilityInformation { get; set; }
        public MouseCapabilities MouseCapabilities { get; set; }

        /// <summary>
        /// Invalid is a single instance, created once for the type from the Invalid members of both
        /// property types and shared by every reference to it.
        /// </summary>
        public static StaticMouseInformation Invalid = new StaticMouseInformation() { DeviceCapabilityInformation = DeviceCapabilityInformation.Invalid, MouseCapabilities = MouseCapabilities.Invalid };
    }
}
