/*
 * Starts a SignalR listener that passes each encoder wheel message to the given callback, with a
 * cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Altevex.SharedCore.Abstractions.SignalR;

namespace Altevex.AltevexApplication.Abstractions;

public interface IEncoderWheelSignalRClient
{
    Task Start(Action<EncoderWheelSignalRMessage> encoderWheelAction, CancellationToken cancellationToken);
}
