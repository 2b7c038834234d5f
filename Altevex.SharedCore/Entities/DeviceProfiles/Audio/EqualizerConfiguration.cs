/*
 * Holds equalizer state: an active flag, bands keyed by index and a sound-boost setting. It also
 * builds that state from a raw array of gains read from a device.
 */
using Altevex.AltevexApplication.DeviceConfig.Headset.Models.Configuration;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Altevex.SharedCore.Entities.DeviceProfiles.Audio
{
    public class EqualizerConfiguration
    {
        public EqualizerConfiguration(bool isActive, Dictionary<int, EqualizerBand> bands, SoundBoostConfiguration soundBoostConfiguration)
        {
            IsActive = isActive;
            Bands = bands;
            SoundBoostConfiguration = soundBoostConfiguration;
        }

        #region Properties

        public bool IsActive { get; set; }

        public Dictionary<int, EqualizerBand> Bands { get; set; }

        public SoundBoostConfiguration SoundBoostConfiguration { get; set; }

        #endregion Properties

        public static EqualizerConfiguration FromDeviceConfigurationValues(double[] rawValues, SoundBoostConfiguration soundBoost)
        {
            var dict = new Dictionary<int, EqualizerBand>();

            // Band i gets key and index i. IsActive is true when any gain is nonzero, so [0, 0,
            // 1.5] is active, while all zeros or an empty array give inactive.
            for (int i = 0; i < rawValues.Count(); i++)
            {
                dict.Add(i, new EqualizerBand(i, rawValues[i]));
            }

            return new EqualizerConfiguration(
                dict.Any(x => x.Value.GainValue != 0.0),
                dict,
                soundBoost);
        }
    }
}
