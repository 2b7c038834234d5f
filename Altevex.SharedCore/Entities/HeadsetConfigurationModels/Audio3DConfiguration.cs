using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities.DeviceConfiguration;

namespace Altevex.SharedCore.Entities.HeadsetConfigurationModels
{
    /// <summary>
    /// Whether 3D audio is on, and its preset.
    /// </summary>
    public class Audio3DConfiguration
    {
        /// <summary>
        /// The flag is named apart from State, so a stored State ("Active"/"Inactive") is read back
        /// through its setter instead of being taken for this bool.
        /// </summary>
        public Audio3DConfiguration(bool active, Waves3DAudioPreset preset)
        {
            State = active ? ActiveState.Active : ActiveState.Inactive;
            Preset = preset;
        }

        /// <summary>
        /// Stands in for a headset without 3D audio.
        /// </summary>
        public static readonly Audio3DConfiguration Invalid = new Audio3DConfiguration(false, default);

        public ActiveState State { get; set; }

        public Waves3DAudioPreset Preset { get; set; }
    }
}
