using System.Collections.Generic;

namespace Altevex.SharedCore.Entities.LightingConfiguration
{
    /// <summary>
    /// The user's own light setup: effect, effect speed and one colour per LED, keyed by LED
    /// number.
    /// </summary>
    public class CustomLightSettings
    {
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// A single colour as a packed 32-bit value.
        /// </summary>
        public uint Color { get; set; }

        public List<LightEffectType> AvailableEffects { get; set; } = new List<LightEffectType>();

        public LightEffectType EffectType { get; set; }

        /// <summary>
        /// Speed on a 0..1 scale.
        /// </summary>
        public double EffectSpeed { get; set; }

        public Dictionary<int, LedColor> LedColors { get; set; } = new Dictionary<int, LedColor>();

        /// <summary>
        /// Speed in firmware units, where speed is a number from 1 to 11: 1 + EffectSpeed * 10,
        /// truncated. For example 0.5 gives 6.
        /// </summary>
        public int GetEffectSpeedWithFirmwareScale()
        {
            return 1 + (int)(EffectSpeed * 10);
        }
    }
}
