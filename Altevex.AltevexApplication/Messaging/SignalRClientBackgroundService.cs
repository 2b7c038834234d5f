/*
 * Hosted service that turns SignalR client messages into MediatR notifications. The constructor
 * caches one delegate per message kind. StartAsync passes these delegates to the encoder wheel
 * client and the device status client. Each handler copies its message fields into a notification
 * and publishes it without awaiting, so it returns before notification handlers finish. StopAsync
 * does nothing, so the SignalR clients are not stopped here.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Hosting;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.CoreEvents;
using Altevex.AltevexApplication.Messaging.Models.SettingChanges;
using Altevex.SharedCore.Abstractions.SignalR;

namespace Altevex.AltevexApplication.Messaging;

public class SignalRClientBackgroundService : IHostedService
{
    private readonly Action<ConnectionStatusChangeSignalRMessage> _connectionStatusAction;
    private readonly IDeviceStatusSignalRClient _deviceStatusSignalRClient;

    private readonly IEncoderWheelSignalRClient _encoderWheelSignalRClient;
    private readonly Action<DpiLevelChangeSignalRMessage> _dpiLevelChangeAction;
    private readonly Action<EncoderWheelSignalRMessage> _encoderWheelMessageAction;
    private readonly IMediator _mediator;
    private readonly Action<ProfileChangeSignalRMessage> _profileChangeAction;

    public SignalRClientBackgroundService(IEncoderWheelSignalRClient encoderWheelSignalRClient,
        IDeviceStatusSignalRClient deviceStatusSignalRClient,
        IMediator mediator)
    {
        _encoderWheelSignalRClient = encoderWheelSignalRClient;
        _deviceStatusSignalRClient = deviceStatusSignalRClient;
        _mediator = mediator;

        // Each delegate is created once, so Start receives the same instances the service holds
        // for its lifetime.
        _encoderWheelMessageAction = HandleEncoderWheelMessage;
        _connectionStatusAction = HandleConnectionStatusMessage;
        _dpiLevelChangeAction = HandleDpiLevelChangeMessage;
        _profileChangeAction = HandleProfileChangeMessage;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        // The device status client starts only after the encoder wheel client's Start completes,
        // and both use the host's start-up token.
        await _encoderWheelSignalRClient.Start(_encoderWheelMessageAction, cancellationToken);
        await _deviceStatusSignalRClient.Start(_connectionStatusAction, _profileChangeAction, _dpiLevelChangeAction, cancellationToken);
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    private void HandleEncoderWheelMessage(EncoderWheelSignalRMessage msg)
    {
        _mediator.Publish(new EncoderWheelChangeNotification(msg.Pid, msg.Type, msg.Value));
    }

    private void HandleProfileChangeMessage(ProfileChangeSignalRMessage msg)
    {
        // ProfileSlot is nullable; a message without a slot makes .Value throw
        // InvalidOperationException before anything is published.
        _mediator.Publish(new ProfileChangedNotification(msg.Pid, msg.ProfileSlot.Value));
    }

    private void HandleDpiLevelChangeMessage(DpiLevelChangeSignalRMessage msg)
    {
        _mediator.Publish(new DpiLevelChangedNotification(msg.Pid, msg.DpiLevel));
    }

    /// <summary>
    /// The status is converted by a numeric enum cast, so the message status value is passed
    /// through without a check against the target enum.
    /// </summary>
    private void HandleConnectionStatusMessage(ConnectionStatusChangeSignalRMessage msg)
    {
        // The message's status enum has the same values (Disconnected, Connected, Unknown).
        _mediator.Publish(new DeviceConnnectionChangedNotification((SharedCore.Entities.DeviceState.ConnectionStatus)msg.Status, msg.Pid));
    }
}
