namespace Altevex.SharedCore.Entities.LightingConfiguration
{
    /// <summary>
    /// A device's whole light state: the mode, the custom light settings and the illumination
    /// intensity. NotFound and NoConfig are shared instances compared by reference.
    /// </summary>
    public class DeviceLightConfiguration
    {
        public DeviceLightConfiguration(LightConfigMode configuredLightMode, CustomLightSettings customLightSettings, IlluminationIntensity illuminationIntensity = null)
        {
            ConfiguredLightMode = configuredLightMode;
            CustomLightSettings = customLightSettings;
            IlluminationIntensity = illuminationIntensity;
        }

        /// <summary>
        /// No stored light configuration was found for the device.
        /// </summary>
        public static readonly DeviceLightConfiguration NotFound = new DeviceLightConfiguration(LightConfigMode.Unknown, new CustomLightSettings(), new IlluminationIntensity(0, false));

        /// <summary>
        /// The device has no light that can be configured.
        /// </summary>
        public static readonly DeviceLightConfiguration NoConfig = new DeviceLightConfiguration(LightConfigMode.Unknown, new CustomLightSettings(), new IlluminationIntensity(0, false));

        public LightConfigMode ConfiguredLightMode { get; private set; }

        public CustomLightSettings CustomLightSettings { get; }

        public IlluminationIntensity IlluminationIntensity { get; set; }

        public void SetLightMode(LightConfigMode mode)
        {
            ConfiguredLightMode = mode;
        }
    }
}
