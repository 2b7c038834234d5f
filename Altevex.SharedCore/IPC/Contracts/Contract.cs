namespace Altevex.SharedCore.IPC.Contracts;

/// <summary>
/// Base of every message sent over the named pipes; each contract type has its own pipe.
/// </summary>
public abstract class Contract
{
}
