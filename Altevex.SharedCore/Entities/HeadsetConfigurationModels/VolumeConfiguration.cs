using Altevex.SharedCore.Entities.DeviceConfiguration;

namespace Altevex.SharedCore.Entities.HeadsetConfigurationModels
{
    /// <summary>
    /// The Windows volume and mute of the headset's output and input.
    /// </summary>
    public class VolumeConfiguration
    {
        /// <summary>
        /// Stands in for a headset whose volume is not known.
        /// </summary>
        public static readonly VolumeConfiguration Invalid = new VolumeConfiguration();

        public double OutputVolume { get; set; }

        public double InputVolume { get; set; }

        public MuteState OutputMute { get; set; }

        public MuteState InputMute { get; set; }
    }
}
