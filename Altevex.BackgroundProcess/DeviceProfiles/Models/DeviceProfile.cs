/*
 * Holds one stored profile for a device: metadata fixed at construction, plus headset, equalizer,
 * light and key assignment sections. Any of the settable sections may be null until
 * ProfileInitializer fills the ones the device supports.
 */
using Altevex.SharedCore.Entities.DeviceProfiles;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;

using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.BackgroundProcess.KeyAssignment;

namespace Altevex.BackgroundProcess.DeviceProfiles.Models
{
    public class DeviceProfile
    {
        public DeviceProfile(DeviceProfileMetadata profileMetadata)
        {
            ProfileMetadata = profileMetadata;
        }

        public DeviceProfileMetadata ProfileMetadata { get; }

        public GeneralHeadsetConfiguration HeadsetSettings { get; set; }

        public EqualizerConfiguration Equalizer { get; set; }

        public DeviceLightConfiguration LightConfiguration { get; set; }
        
        public AssignmentProfileConfiguration AssignmentConfiguration { get; set; }
    }
}
