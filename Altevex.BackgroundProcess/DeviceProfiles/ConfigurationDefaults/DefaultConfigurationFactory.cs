/*
 * Builds a starting light configuration for a device from its metadata. The firmware effects it
 * reports become the available effects, and every LED position gets an entry keyed by its Id with
 * a default color. Speed is set to 0.5 and intensity to 0.8. The starting effect comes from the
 * device family: only headsets and mousepads are handled, and any other family throws
 * NotSupportedException.
 */
using Altevex.BackgroundProcess.Metadata;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.LightingConfiguration;
using System;
using System.Linq;

namespace Altevex.BackgroundProcess.DeviceProfiles.ConfigurationDefaults
{
    public static class DefaultConfigurationFactory
    {
        public static DeviceLightConfiguration NewSynProDefaultLightConfiguration(BackgroundServiceMetadataDto metadata)
        {
            var lightConfig = new CustomLightSettings
            {
                AvailableEffects = metadata.LightCapabilities.FirmwareEffects,
                EffectType = GetDefaultEffectForDeviceWithoutReadout(metadata.DeviceFamily),
                EffectSpeed = 0.5,
                LedColors = metadata.LightCapabilities.Aimo.LedPositions.ToDictionary(x => x.Id, x => new LedColor(x.Id, default))
            };

            return new DeviceLightConfiguration(LightConfigMode.Default, lightConfig, new IlluminationIntensity(0.8, true));
        }

        private static LightEffectType GetDefaultEffectForDeviceWithoutReadout(DeviceFamily deviceFamily)
        {
            return deviceFamily switch
            {
                DeviceFamily.Headset => LightEffectType.ColorShift,
                DeviceFamily.Mousepad => LightEffectType.ReadopusCoolingLink,
                _ => throw new NotSupportedException($"Default config initialization not supported for device of type {deviceFamily}")
            };
        }
    }
}
