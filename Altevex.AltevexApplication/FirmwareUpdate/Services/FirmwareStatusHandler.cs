/*
 * Turns firmware-update status callbacks into progress forwarding, logging and a true or false
 * outcome. GetFirmwareUpdateStatusHandler stores the given TaskCompletionSource and returns the
 * callback. AwaitUpdate awaits that stored source, so it must be called after
 * GetFirmwareUpdateStatusHandler. Every callback first forwards its values to the
 * PhysicalDeviceFirmwareUpdate. On success the handler waits seven seconds, removes and disposes
 * the device and completes with true. On an abort it records Result and completes with false.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.FirmwareUpdate.Commands;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.FirmwareUpdate.Services;

public class FirmwareStatusHandler : IFirmwareStatusHandler
{
    private readonly IDeviceHandler _deviceHandler;
    private readonly ILogger<FirmwareStatusHandler> _logger;
    /// <summary>
    /// Stays null until GetFirmwareUpdateStatusHandler runs; AwaitUpdate before that throws
    /// NullReferenceException. Completion always goes through this field, so it is the source from
    /// the most recent GetFirmwareUpdateStatusHandler call.
    /// </summary>
    private TaskCompletionSource<bool> _tcs;

    public FirmwareStatusHandler(IDeviceHandler deviceHandler, ILogger<FirmwareStatusHandler> logger)
    {
        _deviceHandler = deviceHandler;
        _logger = logger;
    }

    public async Task<bool> AwaitUpdate()
    {
        return await _tcs.Task;
    }

    /// <summary>
    /// Assigned only on the abort path; after a successful update it keeps its default value.
    /// </summary>
    public FirmwareUpdateResult Result { get; private set; }

    public Action<int, FirmwareUpdateState, FirmwareUpdateResult, int> GetFirmwareUpdateStatusHandler(
        PhysicalDeviceFirmwareUpdate physicalDeviceFirmwareUpdate, TaskCompletionSource<bool> tcs)
    {
        _tcs = tcs;
        // The async lambda becomes an Action that the caller cannot await, so the callback returns
        // at its first await, such as the seven-second delay.
        return async (pid, firmwareUpdateState, firmwareUpdateResult, progress) =>
        {
            await OnFirmwareUpdateStatusChange(physicalDeviceFirmwareUpdate, tcs, pid, firmwareUpdateState,
                firmwareUpdateResult, progress);
        };
    }

    private async Task OnFirmwareUpdateStatusChange(PhysicalDeviceFirmwareUpdate physicalDeviceFirmwareUpdate,
        TaskCompletionSource<bool> updateTaskCompletion, int pid, FirmwareUpdateState firmwareUpdateState,
        FirmwareUpdateResult firmwareUpdateResult, int progress)
    {
        physicalDeviceFirmwareUpdate.Progress(pid, firmwareUpdateState, firmwareUpdateResult, progress);
        // UploadDone is checked first, so a callback with state UploadDone only logs progress,
        // whatever its result.
        if (firmwareUpdateState == FirmwareUpdateState.UploadDone)
        {
            _logger.LogInformation($"Firmware update for {PidConverter.PidIntToString(pid, true)} at {progress}%");
        }

        else if (firmwareUpdateResult == FirmwareUpdateResult.Success)
        {
            _logger.LogInformation($"Firmware update completed for PID {pid}");
            // The device needs to reset after upgrade. There is no exact date when when the device reseted.
            // So wait a bit before removing it
            await Task.Delay(TimeSpan.FromSeconds(7));
            // The device is removed before the source completes, so code awaiting AwaitUpdate
            // resumes only after removal.
            await _deviceHandler.RemoveAndDispose(pid);
            // A second Success callback after completion makes SetResult throw
            // InvalidOperationException.
            _tcs.SetResult(true);
        }

        else if (firmwareUpdateResult == FirmwareUpdateResult.Aborted || firmwareUpdateState == FirmwareUpdateState.Aborted)
        {
            // Result is set before the source completes, so a caller whose AwaitUpdate returned
            // false can read the abort reason.
            Result = firmwareUpdateResult;
            _tcs.SetResult(false);
        }
    }
}
