using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Altevex.AltevexApplication.BackgroundUpdateCheck.Commands;
using Altevex.AltevexApplication.BackgroundUpdateCheck.Models;
using Altevex.SharedCore.Messaging.Channels;

namespace Altevex.AltevexApplication.BackgroundUpdateCheck.Schedule;

/// <summary>
/// A message-queue style service that schedules timed background update checks for device firmware updates and altevex software updates.
/// </summary>
public class UpdateCheckSchedulerBackgroundService : BackgroundService
{
    private readonly ICommandChannelWriter<ScheduledUpdateCheckCommand> _commandChannel;
    private readonly IOptions<UpdateSchedulerOptions> _options;

    public UpdateCheckSchedulerBackgroundService(ICommandChannelWriter<ScheduledUpdateCheckCommand> commandChannel, 
        IOptions<UpdateSchedulerOptions> options)
    {
        _commandChannel = commandChannel;
        _options = options;
    }

    /// <summary>
    /// Waits the priority startup delay in milliseconds, then queues both checks once; there is no
    /// repeat schedule.
    /// </summary>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        await Task.Delay(_options.Value.StartupDelayPriorityUpdateCheck)
            .ContinueWith(async _ => { await ScheduleUpdateChecks(); }, stoppingToken);
    }

    /// <summary>
    /// Firmware check goes first so bootloader devices are reported before the software update
    /// check.
    /// </summary>
    private async Task ScheduleUpdateChecks()
    {
        // Ideally this would wait until the app has started and the search results notification has been processed,
        // but that's not supported in the SCD.

        // for bootloader updates, this will result in a UI notification to update the firmware being sent immediately.
        await _commandChannel.WriteAsync(new ScheduledUpdateCheckCommand(ScheduledUpdateCheckType.DeviceFirmwareUpdate));
        await _commandChannel.WriteAsync(new ScheduledUpdateCheckCommand(ScheduledUpdateCheckType.AltevexSoftwareUpdate));
    }
}
