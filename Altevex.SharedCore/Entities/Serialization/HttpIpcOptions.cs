namespace Altevex.SharedCore.Entities.Serialization;

/// <summary>
/// Content of HttpIpcOptions.json: the port the background service listens on.
/// </summary>
public class HttpIpcOptions
{
    public HttpIpcOptions(ushort port)
    {
        Port = port;
    }

    public ushort Port { get; }
}
