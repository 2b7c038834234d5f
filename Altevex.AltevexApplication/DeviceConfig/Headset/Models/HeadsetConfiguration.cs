/*
 * Holds a headset's general settings and equalizer settings together as one device-specific
 * configuration, and defines a level value that rejects anything outside 0.0 to 1.0 when
 * constructed.
 */
using System;
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;
using Altevex.SharedCore.Entities.MouseConfiguration;

namespace Altevex.AltevexApplication.DeviceConfig.Headset.Models
{
    public class HeadsetConfiguration : IDeviceSpecificConfiguration
    {
        /// <summary>
        /// Neither argument is checked for null.
        /// </summary>
        public HeadsetConfiguration(
            GeneralHeadsetConfiguration generalSettings,
            EqualizerConfiguration eq)
        {
            HeadsetSettings = generalSettings;
            EqualizerConfiguration = eq;
        }
        public GeneralHeadsetConfiguration HeadsetSettings { get; }
        public EqualizerConfiguration EqualizerConfiguration { get; }
    }
    public class LevelValue
    {
        public double Value { get; }

        public LevelValue(double value)
        {
            // Both bounds are inclusive, so 0.0 and 1.0 pass; NaN fails both comparisons and
            // throws.
            if (value >= 0.0 && value <= 1.0)
            {
                Value = value;
            }
            else
            {
                throw new ArgumentException("Level has to be between 0.0 and 1.0");
            }
        }
    }
}
