/*
 * MediatR notification for a volume change. It carries an integer PID, unlike the string PIDs of
 * the other setting notifications, plus the volume, the mute state and the source of the change.
 */
using MediatR;
using Altevex.SharedCore.Abstractions;

namespace Altevex.AltevexApplication.Messaging.Models.SettingChanges;

public class VolumeChangedNotification : INotification
{
    public VolumeChangedNotification(int pid, double volume, bool mute, VolumeChangeSource source)
    {
        Pid = pid;
        Volume = volume;
        Mute = mute;
        Source = source;
    }

    public int Pid { get; private set; }
    public double Volume { get; }
    public bool Mute { get; }
    public VolumeChangeSource Source { get; }
}
