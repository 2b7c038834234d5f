using System;

namespace Altevex.SharedCore.Entities.LightingConfiguration
{
    /// <summary>
    /// Brightness of the lights as a share of the device maximum (0..1), plus whether they are on.
    /// It is also sent on its own as a light change.
    /// </summary>
    public class IlluminationIntensity : IConfigurationChange
    {
        /// <summary>
        /// Brightness maximum used when the device metadata gives none.
        /// </summary>
        private const int DefaultMaxIlluminationIntensity = 255;

        public IlluminationIntensity()
        {
        }

        public IlluminationIntensity(double value, bool active)
        {
            Value = value;
            Active = active;
        }

        public double Value { get; set; }

        public bool Active { get; set; }

        /// <summary>
        /// The firmware brightness that Value 1.0 stands for.
        /// </summary>
        public int MaxIlluminationIntensity { get; set; } = DefaultMaxIlluminationIntensity;

        /// <summary>
        /// Brightness in firmware units: Value times MaxIlluminationIntensity, rounded, or 0 when
        /// the lights are off. For example 0.5 with a maximum of 255 gives 128.
        /// </summary>
        public int GetIntensityValueOnFirmwareScale()
        {
            return Active ? (int)Math.Round(Value * MaxIlluminationIntensity) : 0;
        }
    }
}
