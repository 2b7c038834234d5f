using Altevex.SharedCore.Entities.Serialization;

namespace Altevex.SharedCore.Entities.MouseConfiguration
{
    /// <summary>
    /// The mouse limits from the device metadata: DPI range and step, and the polling rates.
    /// </summary>
    public class MouseCapabilities
    {
        public MouseCapabilities(MouseCapabilitiesDto mouseCapabilitiesDto)
        {
            DpiMax = mouseCapabilitiesDto.DpiMax;
            DpiMin = mouseCapabilitiesDto.DpiMin;
            DpiStep = mouseCapabilitiesDto.DpiStep;
            AvailablePollingrates = mouseCapabilitiesDto.AvailablePollingrates;
        }

        /// <summary>
        /// A mouse without metadata: all limits 0 and no polling rates.
        /// </summary>
        public static readonly MouseCapabilities Invalid = new MouseCapabilities(new MouseCapabilitiesDto());

        public int DpiMax { get; }

        public int DpiMin { get; }

        public int DpiStep { get; }

        public int[] AvailablePollingrates { get; }
    }
}
