/*
 * Contract for sending a ClientLifetime value; the returned bool reports the outcome.
 */
using System.Threading.Tasks;

using Altevex.SharedCore.IPC.DTO.Commands;

namespace Altevex.AltevexApplication.Abstractions;

public interface IClientLifetimeHttpClient
{
    Task<bool> Set(ClientLifetime lifetime);
}
