namespace Altevex.SharedCore.IPC.DTO.Commands;

/// <summary>
/// Turns the equalizer of the active profile on or off.
/// </summary>
public class EqualizerStateChangeDto
{
    public bool EqualizerIsActive { get; set; }
}
