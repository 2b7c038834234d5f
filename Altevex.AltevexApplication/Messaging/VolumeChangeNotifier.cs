/*
 * Implements IVolumeChangeNotifier by wrapping each volume change in a VolumeChangedNotification
 * and publishing it through MediatR. Publish is not awaited, so the call returns without waiting
 * for the notification handlers.
 */
using MediatR;
using Altevex.AltevexApplication.Messaging.Models.SettingChanges;
using Altevex.SharedCore.Abstractions;

namespace Altevex.AltevexApplication.Messaging;

public class VolumeChangeNotifier : IVolumeChangeNotifier
{
    private readonly IMediator _mediator;

    public VolumeChangeNotifier(IMediator mediator)
    {
        _mediator = mediator;
    }

    public void NotifyVolumeChange(int pid, double newVolume, bool muteStatus, VolumeChangeSource source)
    {
        _mediator.Publish(new VolumeChangedNotification(pid, newVolume, muteStatus, source));
    }
}
