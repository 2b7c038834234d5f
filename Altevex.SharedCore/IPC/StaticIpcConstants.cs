using Altevex.SharedCore.IPC.Contracts;

namespace Altevex.SharedCore.IPC;

/// <summary>
/// Names shared by the background process and its clients for their named pipes.
/// </summary>
public static class StaticIpcConstants
{
    private const string BackgroundProcessPipePrefix = "Altevex.BackgroundProcess.";

    /// <summary>
    /// One pipe per contract type, named after it; for example PortNegotiationContract gives
    /// "Altevex.BackgroundProcess.PortNegotiationContract". Server and client derive the same
    /// name from the same type.
    /// </summary>
    public static string BackgroundProcessPipeServerName<T>() where T : Contract
    {
        return BackgroundProcessPipePrefix + typeof(T).Name;
    }
}
