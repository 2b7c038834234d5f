using Altevex.SharedCore.Entities.LightingConfiguration;

namespace Altevex.AltevexApplication.DeviceConfig.Lighting.Models
{
    /// <summary>
    ///     Holds information about a device's display
    /// </summary>
    public class DeviceLightInformation
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DeviceLightInformation"/> class.
        /// </summary>
        public DeviceLightInformation(DeviceLightConfiguration configuration, LightConfigurationMetadata configurationMetadata)
        {
            // Neither argument is checked for null; NoLightInformation pairs the NoConfig and
            // NoMetadata placeholders so callers without lighting still get non-null parts.
            Configuration = configuration;
            ConfigurationMetadata = configurationMetadata;
        }

        /// <summary>
        ///     The device's light configuration
        /// </summary>
        public DeviceLightConfiguration Configuration { get; }

        /// <summary>
        ///     The device's metadata for its light configuration
        /// </summary>
        public LightConfigurationMetadata ConfigurationMetadata { get; }

        /// <summary>
        ///     The no light information.
        /// </summary>
        public static DeviceLightInformation NoLightInformation =
            new DeviceLightInformation(DeviceLightConfiguration.NoConfig, LightConfigurationMetadata.NoMetadata);
    }
}
