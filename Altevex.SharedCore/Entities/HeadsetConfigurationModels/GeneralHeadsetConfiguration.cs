/*
 * Holds one settings object per headset feature side by side, so a profile can carry them all
 * together. The properties do no checking or defaulting, so each can be set or replaced on its
 * own.
 */
namespace Altevex.SharedCore.Entities.HeadsetConfigurationModels
{
    /// <summary>
    /// All headset settings of a profile apart from the equalizer; a feature the headset lacks may
    /// stay null.
    /// </summary>
    public class GeneralHeadsetConfiguration
    {
        /// <summary>
        /// Each feature type here has a static Invalid that is one shared instance, so a profile
        /// given it shares that object with every other holder.
        /// </summary>
        public Audio3DConfiguration Audio3DConfiguration { get; set; }

        public AutomaticStandbyConfiguration AutomaticStandbyConfiguration { get; set; }

        public ChannelMixConfiguration ChannelMixConfiguration { get; set; }

        public GameDialogLevelConfiguration GameDialogLevelConfiguration { get; set; }

        public GameSpatializerConfiguration GameSpatializerConfiguration { get; set; }

        public NoiseGateThresholdConfiguration NoiseGateThresholdConfiguration { get; set; }

        public PowerSavingConfiguration PowerSavingConfiguration { get; set; }

        public SuperHumanHearingConfiguration SuperHumanHearingConfiguration { get; set; }

        public VariableMicMonitoringConfiguration VariableMicMonitoringConfiguration { get; set; }

        public VolumeConfiguration VolumeConfiguration { get; set; }
    }
}
