/*
 * Immutable channel message that tells the update notifier service which kind of scheduled update
 * check to run.
 */
namespace Altevex.AltevexApplication.BackgroundUpdateCheck.Commands;

public class ScheduledUpdateCheckCommand
{
    public ScheduledUpdateCheckCommand(ScheduledUpdateCheckType scheduledUpdate)
    {
        ScheduledUpdate = scheduledUpdate;
    }

    public ScheduledUpdateCheckType ScheduledUpdate { get; }
}
