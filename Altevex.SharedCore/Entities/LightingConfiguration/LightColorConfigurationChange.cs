using System.Collections.Generic;

namespace Altevex.SharedCore.Entities.LightingConfiguration
{
    /// <summary>
    /// New colours for the device's LEDs; receivers expect one entry per LED, numbered 0..n-1.
    /// </summary>
    public class LightColorConfigurationChange : IConfigurationChange
    {
        public LightColorConfigurationChange(IEnumerable<LedColor> leds)
        {
            Leds = leds;
        }

        public IEnumerable<LedColor> Leds { get; }
    }
}
