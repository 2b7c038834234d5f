using System;
using System.Collections.Generic;
using System.Linq;
using Altevex.SharedCore.Entities.LightingConfiguration;

namespace Altevex.AltevexApplication.DeviceConfig.Lighting.Models
{
    /// <summary>
    ///     Hold information about a device LED light effect
    /// </summary>
    public class Effect
    {
        /// <summary>
        ///     The type of the effect
        /// </summary>
        public LightEffectType Type { get; set; }

        /// <summary>
        /// Nothing here limits the range of this value or fixes its unit. Leds is read through
        /// LedColors, so LedColors must be set before Leds is enumerated.
        /// </summary>
        public double Speed { get; set; }

        /// <summary>
        ///     The LEDs as key and the target color and brightness of the LED as value
        /// </summary>
        public Dictionary<int, DeviceLedColor> LedColors { get; set; }

        /// <summary>
        ///     The LEDs displaying the effect
        /// </summary>
        public IEnumerable<Led> Leds => LedColors.Values.Select(x => x.Led);

        /// <summary>
        ///     Effect to use when a device doesn't supply one
        /// </summary>
        public static Effect Unsupported => new Effect
        {
            Type = LightEffectType.Unsupported,
            LedColors = new Dictionary<int, DeviceLedColor>()
        };
    }
}
