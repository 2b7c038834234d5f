namespace Altevex.SharedCore.Entities.Serialization;

/// <summary>
/// Headset block of the device metadata: the number of equalizer bands and the audio part ids
/// of the side tone volume and mute.
/// </summary>
public class HeadsetCapabilitiesDto
{
    public int EqBandCount { get; set; }

    public int SideToneVolumePartId { get; set; }

    public int SideToneMutePartId { get; set; }
}
