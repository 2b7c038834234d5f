/*
 * MediatR notification with a device PID string and its new DPI level, both read-only after
 * construction.
 */
using MediatR;

namespace Altevex.AltevexApplication.Messaging.Models.SettingChanges;

public class DpiLevelChangedNotification : INotification
{
    public DpiLevelChangedNotification(string pid, int level)
    {
        Pid = pid;
        Level = level;
    }

    public string Pid { get; }
    public int Level { get; }
}
