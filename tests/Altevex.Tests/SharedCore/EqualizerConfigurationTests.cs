/*
 * Checks that EqualizerConfiguration built from raw per-band gains keys the bands by their
 * position and is active only when at least one gain is non-zero.
 */
using Altevex.AltevexApplication.DeviceConfig.Headset.Models.Configuration;
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Xunit;

namespace Altevex.Tests.SharedCore
{
    public class EqualizerConfigurationTests
    {
        [Fact]
        public void Raw_device_values_become_bands_in_order_and_active_only_when_a_gain_is_set()
        {
            var flat = EqualizerConfiguration.FromDeviceConfigurationValues(new[] { 0.0, 0.0, 0.0 }, null);
            var shaped = EqualizerConfiguration.FromDeviceConfigurationValues(new[] { 0.0, 1.5, -2.0 }, null);

            Assert.False(flat.IsActive);
            Assert.True(shaped.IsActive);
            Assert.Equal(new[] { 0, 1, 2 }, shaped.Bands.Keys);
            // The third value, -2.0, lands at key 2, so index order is kept.
            Assert.Equal(-2.0, shaped.Bands[2].GainValue);
        }
    }
}
