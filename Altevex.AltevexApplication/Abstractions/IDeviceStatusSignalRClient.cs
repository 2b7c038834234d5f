/*
 * Starts a SignalR listener that hands connection-status, profile and DPI-level change messages to
 * one callback each; the token goes with the start call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Altevex.SharedCore.Abstractions.SignalR;

namespace Altevex.AltevexApplication.Abstractions;

public interface IDeviceStatusSignalRClient
{
    Task Start(Action<ConnectionStatusChangeSignalRMessage> connectionChangeAction, Action<ProfileChangeSignalRMessage> profileChangeAction, Action<DpiLevelChangeSignalRMessage> dpiLevelChangeAction, CancellationToken cancellationToken);
}
