namespace Altevex.SharedCore.IPC.DTO.Commands;

/// <summary>
/// Turns the service's firmware communication with one device on or off.
/// </summary>
public class FirmwareCommunicationEnabledStateChangeDto
{
    public FirmwareCommunicationEnabledStateChangeDto(string pid, bool isEnabled)
    {
        Pid = pid;
        IsEnabled = isEnabled;
    }

    public string Pid { get; }

    public bool IsEnabled { get; }
}
