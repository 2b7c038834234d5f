namespace Altevex.AltevexApplication.BackgroundUpdateCheck.Models;

public class UpdateSchedulerOptions
{
    /// <summary>
    /// Update checks can happen a bit more quickly after startup since they are not on the critical path
    /// </summary>
    public int StartupDelayPriorityUpdateCheck { get; set; }
    /// <summary>
    /// Delay in milliseconds; the scheduler only reads the priority delay.
    /// </summary>
    public int StartupDelayNormalFirmwareCheck { get; set; }
}
