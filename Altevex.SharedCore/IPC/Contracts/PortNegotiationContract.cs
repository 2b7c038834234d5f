namespace Altevex.SharedCore.IPC.Contracts;

/// <summary>
/// Asks the background process for its HTTP port; the answer carries the port.
/// </summary>
public class PortNegotiationContract : Contract
{
    public ushort Port { get; set; }
}
