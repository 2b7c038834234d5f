/*
 * Copies the side tone part ids from a DTO. A null source leaves both at 0, while Invalid sets
 * both to -1.
 */
using Altevex.SharedCore.Entities.Serialization;

namespace Altevex.AltevexApplication.DeviceMetadata.Models;

public class HeadsetCapabilities
{
    public HeadsetCapabilities(HeadsetCapabilitiesDto? source)
    {
        if (source is not null)
        {
            SideToneMutePartId = source.SideToneMutePartId;
            SideToneVolumePartId = source.SideToneVolumePartId;
        }
    }

    public int SideToneVolumePartId { get; set; }

    public int SideToneMutePartId { get; set; }

    public static HeadsetCapabilities Invalid = new(null)
    {
        SideToneMutePartId = -1,
        SideToneVolumePartId = -1
    };
}
