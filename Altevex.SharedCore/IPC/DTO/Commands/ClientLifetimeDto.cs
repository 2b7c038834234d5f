using System;

namespace Altevex.SharedCore.IPC.DTO.Commands;

/// <summary>
/// Reports a client lifetime state to the service, stamped with the time it was sent.
/// </summary>
public class ClientLifetimeDto
{
    public ClientLifetimeDto(ClientLifetime lifetime, DateTimeOffset timestamp)
    {
        Lifetime = lifetime;
        Timestamp = timestamp;
    }

    public ClientLifetime Lifetime { get; }

    public DateTimeOffset Timestamp { get; }
}
