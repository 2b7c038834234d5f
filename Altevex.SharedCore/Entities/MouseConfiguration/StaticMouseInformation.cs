namespace Altevex.SharedCore.Entities.MouseConfiguration
{
    /// <summary>
    /// What a mouse can do: its capability names and its limits.
    /// </summary>
    public class StaticMouseInformation
    {
        /// <summary>
        /// A mouse without metadata; callers compare against this instance by reference.
        /// </summary>
        public static readonly StaticMouseInformation Invalid = new StaticMouseInformation
        {
            DeviceCapabilityInformation = DeviceCapabilityInformation.Invalid,
            MouseCapabilities = MouseCapabilities.Invalid
        };

        public DeviceCapabilityInformation DeviceCapabilityInformation { get; set; }

        public MouseCapabilities MouseCapabilities { get; set; }
    }
}
