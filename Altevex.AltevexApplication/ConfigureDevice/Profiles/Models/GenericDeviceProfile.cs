using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceProfiles;
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;

namespace Altevex.AltevexApplication.ConfigureDevice.Profiles.Models;

/// <summary>
///     Generic device profile containing different settings for the device.
/// </summary>
public class GenericDeviceProfile
{
    /// <summary>
    /// Arguments are stored without null checks.
    /// </summary>
    public GenericDeviceProfile(DeviceProfileMetadata metadata,
        GeneralHeadsetConfiguration headsetConfiguration,
        EqualizerConfiguration equalizer)
    {
        ProfileMetadata = metadata;
        HeadsetConfiguration = headsetConfiguration;
        Equalizer = equalizer;
    }

    /// <summary>
    /// Metadata and equalizer references are fixed after construction, while the headset
    /// configuration can be swapped.
    /// </summary>
    public DeviceProfileMetadata ProfileMetadata { get; }
    public GeneralHeadsetConfiguration HeadsetConfiguration { get; set; }

    /// <summary>
    ///     Contains all EQ values for the generic device profile
    /// </summary>
    public EqualizerConfiguration Equalizer { get; }
}
