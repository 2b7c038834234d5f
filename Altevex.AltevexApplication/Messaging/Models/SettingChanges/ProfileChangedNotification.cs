/*
 * MediatR notification with a device PID string and an integer profile number, both read-only
 * after construction.
 */
using MediatR;

namespace Altevex.AltevexApplication.Messaging.Models.SettingChanges;

public class ProfileChangedNotification : INotification
{
    public ProfileChangedNotification(string pid, int profile)
    {
        Pid = pid;
        Profile = profile;
    }

    public string Pid { get; }
    public int Profile { get; }
}
