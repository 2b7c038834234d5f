/*
 * Installs firmware on a batch of physical devices one at a time, in input order. Before any
 * device is touched it publishes an UpdateStarting lifecycle event for each distinct PID, and a
 * finally block publishes UpdateFinished for the same PIDs, so lifecycle handlers see a matching
 * pair even when the batch throws. Each update is started on the device's firmware communication
 * object with a progress callback. The loop then waits on a TaskCompletionSource that the callback
 * completes: true after a success and the reconnect and reinitialization attempts, false on
 * failure. A false result stops the rest of the batch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.FirmwareUpdate.Commands;
using Altevex.AltevexApplication.FirmwareUpdate.Events;
using Altevex.AltevexApplication.FirmwareUpdate.Models;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Extensions;
using FirmwareUpdateResult = Altevex.SharedCore.Entities.FirmwareUpdateResult;
using FirmwareUpdateState = Altevex.SharedCore.Entities.FirmwareUpdateState;

namespace Altevex.AltevexApplication.FirmwareUpdate.Services
{
    public class FirmwareInstaller : IFirmwareInstaller
    {
        private readonly IDeviceStateCollections _deviceStateCollections;
        private readonly IMediator _mediator;
        private readonly ILogger<FirmwareInstaller> _logger;

        public FirmwareInstaller(IDeviceStateCollections deviceStateCollections, IMediator mediator, ILogger<FirmwareInstaller> logger)
        {
            _deviceStateCollections = deviceStateCollections;
            _mediator = mediator;
            _logger = logger;
        }

        public async Task StartFirmwareUpdate(IEnumerable<PhysicalDeviceFirmwareUpdate> physicalDeviceFirmwareUpdates)
        {
            // distinctPids is a deferred query, so it is evaluated again over the input when the
            // finally block runs.
            var distinctPids = physicalDeviceFirmwareUpdates.Select(x => x.DevicePid).Distinct();
            foreach (var pid in distinctPids)
            {
                await _mediator.Publish(new DeviceFirmwareUpdateLifecycleEvent(pid, FirmwareUpdateLifecycleStage.UpdateStarting))
                    .ConfigureAwait(false);
            }

            try
            {
            foreach (var physicalDeviceFirmwareUpdate in physicalDeviceFirmwareUpdates)
            {
                // A fresh completion source per device; the await further down holds the loop
                // until the callback reports a terminal outcome for this device.
                var tcs = new TaskCompletionSource<bool>();
                // A PID string that PidStringToInt turns into 0 is skipped with a warning rather
                // than failing the whole batch.
                if (physicalDeviceFirmwareUpdate.DevicePid.PidStringToInt() == 0)
                {
                    _logger.LogWarning("Requested a firmwareupdate for a non valid pid => " + physicalDeviceFirmwareUpdate.DevicePid);
                    continue;
                }

                // The firmware path may be a directory or a single file; if it is neither, the
                // method throws, and UpdateFinished is still published.
                if (!Directory.Exists(physicalDeviceFirmwareUpdate.FirmwarePath) &&
                    !File.Exists(physicalDeviceFirmwareUpdate.FirmwarePath))
                {
                    throw new ArgumentException("Firmware update path '" + physicalDeviceFirmwareUpdate.FirmwarePath + "' does not exist.");
                }

                // An update record without its own communication object falls back to the one
                // registered for its numeric PID.
                var firmwareCommunication = physicalDeviceFirmwareUpdate.FirmwareCommunication;
                if (firmwareCommunication == null)
                {
                    firmwareCommunication =
                        await _deviceStateCollections.GetFirmwareCommunicationForPid(physicalDeviceFirmwareUpdate.DevicePid.PidStringToInt());
                }

                // The config file argument is always an empty string here; the device receives
                // only the firmware path.
                var configFile = String.Empty;
                firmwareCommunication.StartFirmwareUpdate(physicalDeviceFirmwareUpdate.DevicePid, configFile,
                    physicalDeviceFirmwareUpdate.FirmwarePath,
                    async (pid, firmwareUpdateState, firmwareUpdateResult, progress) =>
                    {
                        // The caller's progress callback sees every report first, including
                        // in-progress ones, before the installer acts on it.
                        physicalDeviceFirmwareUpdate.Progress.Invoke(pid, firmwareUpdateState, firmwareUpdateResult,
                            progress);
                        // Progress reports are only logged. The success branch is checked before
                        // the idle branch, so an idle state carrying FuSuccess counts as success.
                        if (firmwareUpdateState == FirmwareUpdateState.FuInProgress)
                        {
                            _logger.LogInformation($"Firmware update for {pid.PidIntToString()} at {progress}%");
                        }
                        else if (firmwareUpdateResult == FirmwareUpdateResult.FuSuccess)
                        {
                            _logger.LogInformation($"Firmware update completed for PID {pid}");

                            // The completion source stays pending during this 7-second pause and
                            // the retries below, so the next device does not start until they are
                            // done.
                            await Task.Delay(TimeSpan.FromSeconds(7));

                            async Task<bool> HandleReconnectTask() => await firmwareCommunication.ForceOnDeviceConnected().ConfigureAwait(false);
                            // Reconnect and initialization each get a RetryOperation with 3 and
                            // 500 ms; they run in sequence, and initialization is attempted even
                            // if reconnect returned false.
                            var reconnectOperation = new RetryOperation(HandleReconnectTask, 3, TimeSpan.FromMilliseconds(500));

                            async Task<bool> HandleInitializationTask() => await firmwareCommunication.ForceInitializeDevice().ConfigureAwait(false);
                            var initializationOperation = new RetryOperation(HandleInitializationTask, 3, TimeSpan.FromMilliseconds(500));

                            var deviceConnected = await reconnectOperation.RunUntilTimeout().ConfigureAwait(false);
                            var deviceInitialization = await initializationOperation.RunUntilTimeout().ConfigureAwait(false);

                            // Reconnect or initialization failures are only logged; the update
                            // itself still counts as successful.
                            if (!deviceConnected)
                            {
                                _logger.LogWarning("Device connection initialization after firmware update failed for PID '" +
                                                   physicalDeviceFirmwareUpdate.DevicePid + "'");
                            }

                            if (!deviceInitialization)
                            {
                                _logger.LogWarning("Device initialization for PID '" + physicalDeviceFirmwareUpdate.DevicePid +
                                                   "' failed after firmware update.");
                            }

                            tcs.SetResult(true);
                        }
                        else if (firmwareUpdateResult == FirmwareUpdateResult.FuFail ||
                                 firmwareUpdateState == FirmwareUpdateState.FuIdle)
                        {
                            // A failure result, or a return to idle without success, ends the wait
                            // with false.
                            tcs.SetResult(false);
                        }
                    });
                var result = await tcs.Task;
                // On false the loop breaks, so later devices are never updated, yet the finally
                // block still reports UpdateFinished for their PIDs too.
                if (result == false)
                {
                    _logger.LogWarning("Error while updating firmware of " + physicalDeviceFirmwareUpdate.DevicePid);
                    break;
                }
            }
            }
            finally
            {
            // Runs whether the loop completed, broke or threw, for every PID that was announced as
            // starting.
            foreach (var pid in distinctPids)
            {
                await _mediator.Publish(new DeviceFirmwareUpdateLifecycleEvent(pid, FirmwareUpdateLifecycleStage.UpdateFinished)).ConfigureAwait(false);
            }
            }
        }
    }
}
