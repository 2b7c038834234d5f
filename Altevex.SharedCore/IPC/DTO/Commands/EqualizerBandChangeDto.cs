namespace Altevex.SharedCore.IPC.DTO.Commands;

/// <summary>
/// New value of one equalizer band of the active profile.
/// </summary>
public class EqualizerBandChangeDto
{
    public int BandIndex { get; set; }

    public double Value { get; set; }
}
