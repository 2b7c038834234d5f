using Altevex.SharedCore.Abstractions;

namespace Altevex.SharedCore.Entities.HeadsetConfigurationModels
{
    /// <summary>
    /// Super human hearing: whether it is on, its level and its preset.
    /// </summary>
    public class SuperHumanHearingConfiguration
    {
        public SuperHumanHearingConfiguration(bool active, double level, SuperHumanHearingPreset preset)
        {
            Active = active;
            Level = level;
            Preset = preset;
        }

        /// <summary>
        /// Stands in for a headset without super human hearing.
        /// </summary>
        public static readonly SuperHumanHearingConfiguration Invalid = new SuperHumanHearingConfiguration(false, 0, default);

        public bool Active { get; set; }

        public double Level { get; set; }

        public SuperHumanHearingPreset Preset { get; set; }
    }
}
