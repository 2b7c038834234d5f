/*
 * Collects one settings object per headset feature as plain settable properties with no change
 * notification. The features run from super human hearing and 3D audio, through mic monitoring,
 * standby and power saving, to volume and equalizer.
 */
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;

namespace Altevex.WPF.Device.DeviceView.Models
{
    public class HeadsetConfigurationModel : DeviceConfigurationUiModel
    {
        public SuperHumanHearingConfiguration SuperHumanHearingConfiguration { get; set; }

        public Audio3DConfiguration Audio3DConfiguration { get; set; }

        public GameSpatializerConfiguration GameSpatializerConfiguration { get; set; }

        public ChannelMixConfiguration ChannelMixConfiguration { get; set; }

        /// <summary>
        /// These are the plain ...Configuration types, not the ...ConfigurationModel view models
        /// declared alongside, such as GameDialogLevelConfigurationModel.
        /// </summary>
        public GameDialogLevelConfiguration GameDialogLevelConfiguration { get; set; }

        public NoiseGateThresholdConfiguration NoiseGateThresholdConfiguration { get; set; }

        public VariableMicMonitoringConfiguration VariableMicMonitoringConfiguration { get; set; }

        public AutomaticStandbyConfiguration AutomaticStandbyConfiguration { get; set; }

        public PowerSavingConfiguration PowerSavingConfiguration { get; set; }

        public VolumeConfiguration VolumeConfiguration { get; set; }

        public EqualizerConfiguration EqualizerConfiguration { get; set; }
    }
}
