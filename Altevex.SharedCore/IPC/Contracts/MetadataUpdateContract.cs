namespace Altevex.SharedCore.IPC.Contracts;

/// <summary>
/// Tells the background process that new metadata of the given version is available for a PID.
/// </summary>
public class MetadataUpdateContract : Contract
{
    public string Pid { get; set; }

    public int NewMetadataVersion { get; set; }
}
