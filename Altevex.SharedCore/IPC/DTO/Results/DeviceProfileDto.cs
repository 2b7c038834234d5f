using System.Collections.Generic;
using Altevex.SharedCore.Entities.DeviceProfiles;
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.SharedCore.Entities.LightingConfiguration;

namespace Altevex.SharedCore.IPC.DTO.Results;

/// <summary>
/// A device profile as the service sends it: its metadata and each configured section; a
/// section the profile does not have is null.
/// </summary>
public class DeviceProfileDto
{
    public DeviceProfileDto(DeviceProfileMetadata profileMetadata)
    {
        ProfileMetadata = profileMetadata;
    }

    public DeviceProfileMetadata ProfileMetadata { get; }

    public EqualizerConfiguration Equalizer { get; set; }

    public GeneralHeadsetConfiguration HeadsetSettings { get; set; }

    public DeviceLightConfiguration LightConfiguration { get; set; }

    public IEnumerable<FunctionAssignment> KeyAssignments { get; set; }
}
