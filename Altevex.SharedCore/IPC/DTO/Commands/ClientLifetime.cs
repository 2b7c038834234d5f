namespace Altevex.SharedCore.IPC.DTO.Commands;

/// <summary>
/// Represents client lifetime states used for coordination with the core service.
/// </summary>
public enum ClientLifetime
{
    /// <summary>
    /// The client is starting up.
    /// </summary>
    Starting = 0,

    /// <summary>
    /// The client is shutting down.
    /// </summary>
    Stopping = 1,

    /// <summary>
    /// The client has started up completely.
    /// </summary>
    StartupSuccessful = 2,

    /// <summary>
    /// The name the service checks for a client that is shutting down.
    /// </summary>
    Shutdown = Stopping,
}
