using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Altevex.AltevexApplication;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.FirmwareUpdate;
using Altevex.AltevexApplication.FirmwareUpdate.Commands;
using Altevex.AltevexApplication.FirmwareUpdate.Events;
using Altevex.AltevexApplication.FirmwareUpdate.Models;
using Altevex.AltevexApplication.FirmwareUpdate.Services;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Xunit;

namespace Altevex.Tests.Updates
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel with each other, since they share the
    /// USB list file.
    /// </summary>
    [Collection(UpdateTestsCollection.Name)]
    public class FirmwareUpdateTests
    {
        private const string KeyboardPid = "3a56";
        private const string MousePid = "3a3a";
        private const string Keyboard = UpdateHost.StandInKeyboardUsbId;
        /// <summary>
        /// Same PID as MousePid (3A3A), so states and profile entries for this device carry
        /// MousePid.
        /// </summary>
        private const string Mouse = @"USB\VID_1E7D&PID_3A3A\1";
        /// <summary>
        /// Upper bound for each wait on a recorded notification.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);

        [Fact]
        public async Task The_app_checks_the_firmware_of_its_devices_in_the_background_then_downloads_and_installs_the_keyboards_newer_one_while_its_usb_events_are_ignored()
        {
            await using var servers = await StandInServers.Start();
            // Only the mouse is listed when the host is built; the callback registers the
            // recorders the test later resolves and waits on.
            using var host = UpdateHost.Build(servers.BaseUri, services =>
            {
                services.AddRecorder<DeviceFirmwareStateUpdateNotification>();
                services.AddRecorder<DeviceFirmwareUpdateLifecycleEvent>();
            }, Mouse);
            var application = host.Services.GetRequiredService<IAltevexApplication>();
            var devices = host.Services.GetRequiredService<IDeviceStateCollection>();
            var pids = host.Services.GetRequiredService<IVendorSupportedPidProvider>();
            var states = host.Services.GetRequiredService<NotificationRecorder<DeviceFirmwareStateUpdateNotification>>();
            // Cancelled once both checks are recorded, which stops the background service before
            // the download.
            using var stop = new CancellationTokenSource();

            // The UI's first read of the active profile lists the connected devices (those on the
            // app's metadata allow-list: the mouse), which queues their firmware check; the
            // background service reads the queue once it has started (in the app, after its
            // startup delay).
            await application.GetActiveProfile();
            // Started only after GetActiveProfile has queued the mouse's check.
            await host.StartHostedService<FirmwareUpdateBackgroundService>(stop.Token);
            // A notification may carry several devices' states, so the first one naming the mouse
            // is awaited and its state picked out.
            var mouseState = (await states.WaitFor(x => x.NewDeviceFirmwareStates.Any(state => state.Pid == MousePid), Timeout))
                .NewDeviceFirmwareStates.Single(state => state.Pid == MousePid);
            // The keyboard is not on that allow-list; plugged in later, the app adds it by itself,
            // and its check is asked for through the same handler.
            UpdateHost.WriteUsbDevices(Mouse, Keyboard);
            // Loops until the active profile lists the keyboard or about ten seconds pass; until
            // then the keyboard check below could not find it.
            await Poll.Eventually(async () => (await application.GetActiveProfile()).ConfiguredDevices.Any(x => x.DevicePid == KeyboardPid), holds => holds);
            await host.Services.GetRequiredService<IFirmwareRequestHandler>().RequestUpdateCheck(new[] { KeyboardPid });
            var keyboardState = (await states.WaitFor(x => x.NewDeviceFirmwareStates.Any(state => state.Pid == KeyboardPid), Timeout))
                .NewDeviceFirmwareStates.Single(state => state.Pid == KeyboardPid);
            stop.Cancel();
            // Downloads from the location the keyboard's check offered, so it depends on
            // keyboardState above.
            var download = await host.Services.GetRequiredService<IFirmwareRequestHandler>().DownloadAvailableFirmwareUpdate(
                new DownloadFirmwareRequest(keyboardState.LatestVersion.FirmwareUpdateLocation, KeyboardPid), CancellationToken.None);
            // Unpacked as the WPF firmware workflow does; the device's own files are in attachedDevice.
            var firmwareFolder = Path.Combine(Path.GetTempPath(), "altevex-update-tests", Guid.NewGuid().ToString());
            // A fresh GUID folder per run keeps unpacked files of different runs apart.
            ZipFile.ExtractToDirectory(download.Location, firmwareFolder);
            var reports = new ConcurrentQueue<(FirmwareUpdateState State, FirmwareUpdateResult Result, int Progress)>();
            // The device drops off the bus while it is flashed and comes back when done.
            void Progress(int pid, FirmwareUpdateState state, FirmwareUpdateResult result, int progress)
            {
                reports.Enqueue((state, result, progress));
                // On the first report the list drops to the mouse alone; a report whose result is
                // Success lists the keyboard again.
                if (reports.Count == 1) UpdateHost.WriteUsbDevices(Mouse);
                if (result == FirmwareUpdateResult.Success) UpdateHost.WriteUsbDevices(Mouse, Keyboard);
            }
            // Uses the keyboard's firmware communication from the device state collection and the
            // unpacked attachedDevice folder.
            await host.Services.GetRequiredService<IFirmwareInstaller>().StartFirmwareUpdate(new[]
            {
                new PhysicalDeviceFirmwareUpdate(KeyboardPid, Progress, Path.Combine(firmwareFolder, "attachedDevice"),
                    await devices.GetFirmwareCommunicationForPid(KeyboardPid))
            });
            // Read right after the install: the keyboard left the USB list during flashing, yet
            // its PID is expected still supported.
            var stillKnownAfterUpdate = (await pids.GetSupportedPids()).Contains(KeyboardPid);
            // Handled again afterwards: unplugging it now removes it.
            UpdateHost.WriteUsbDevices(Mouse);
            // Once the update has ended, unplugging is handled again, so the PID is expected to
            // disappear within the poll.
            var removedAfterUpdate = await Poll.Eventually(async () => !(await pids.GetSupportedPids()).Contains(KeyboardPid), holds => holds);

            // The mouse is at 100 with 100 offered, so it is up to date; the keyboard is at 100
            // with 101 offered.
            Assert.Equal((100, 100, DeviceFirmwareState.DeviceUpToDate),
                (mouseState.CurrentVersionOnDevice, mouseState.LatestVersion.UpdateVersion, mouseState.DeviceState));
            Assert.Equal((100, 101, DeviceFirmwareState.UpdateAvailable),
                (keyboardState.CurrentVersionOnDevice, keyboardState.LatestVersion.UpdateVersion, keyboardState.DeviceState));
            Assert.True(download.Success, download.ErrorMessage);
            // At least one InProgress report at 60 percent, and the very last report is Completed,
            // Success, 100.
            Assert.Contains(reports, x => x.State == FirmwareUpdateState.InProgress && x.Progress == 60);
            Assert.Equal((FirmwareUpdateState.Completed, FirmwareUpdateResult.Success, 100), reports.Last());
            // Exactly two lifecycle events, starting then finished, in that order.
            Assert.Equal(new[] { FirmwareUpdateLifecycleStage.UpdateStarting, FirmwareUpdateLifecycleStage.UpdateFinished },
                host.Services.GetRequiredService<NotificationRecorder<DeviceFirmwareUpdateLifecycleEvent>>().Received.Select(x => x.LifecycleStage));
            Assert.True(stillKnownAfterUpdate);
            Assert.True(removedAfterUpdate);
        }

        [Fact]
        public void An_improvement_offered_above_the_devices_version_is_an_available_update()
        {
            // Version 101 offered as an Improvement over 100 on the device.
            var state = new CurrentDeviceFirmwareState(KeyboardPid, 100, new AvailableDeviceFirmware(KeyboardPid, 101, FirmwareUpdateType.Improvement, null));

            // Both the state and its flag must report the update: 101 > 100 gives UpdateAvailable
            // and true.
            Assert.Equal((DeviceFirmwareState.UpdateAvailable, true), (state.DeviceState, state.IsDeviceStateUpdateAvailable));
        }

        /// <summary>A batch that stops at a firmware path that does not exist still ends the update, so the device's USB events are handled again.</summary>
        [Fact]
        public async Task A_firmware_update_whose_firmware_path_does_not_exist_fails_and_unplugging_the_device_afterwards_is_handled()
        {
            await using var servers = await StandInServers.Start();
            // No configure callback, so no recorders are added.
            using var host = UpdateHost.Build(servers.BaseUri, null, Mouse);
            var pids = host.Services.GetRequiredService<IVendorSupportedPidProvider>();
            await host.Services.GetRequiredService<IAltevexApplication>().GetActiveProfile();
            UpdateHost.WriteUsbDevices(Mouse, Keyboard);
            // Confirms the keyboard was added before the update is attempted, so its later removal
            // means something.
            var knownBeforeUpdate = await Poll.Eventually(async () => (await pids.GetSupportedPids()).Contains(KeyboardPid), holds => holds);
            var missingFolder = Path.Combine(Path.GetTempPath(), "altevex-update-tests", Guid.NewGuid().ToString());

            // The batch names a folder that was never created and no communication; the installer
            // is expected to throw ArgumentException.
            await Assert.ThrowsAsync<ArgumentException>(() => host.Services.GetRequiredService<IFirmwareInstaller>().StartFirmwareUpdate(new[]
            {
                new PhysicalDeviceFirmwareUpdate(KeyboardPid, (_, _, _, _) => { }, missingFolder, null)
            }));
            // Unplugged after the failed batch; the keyboard must still be removed, showing the
            // failure ended the update.
            UpdateHost.WriteUsbDevices(Mouse);
            var removedAfterUpdate = await Poll.Eventually(async () => !(await pids.GetSupportedPids()).Contains(KeyboardPid), holds => holds);

            Assert.True(knownBeforeUpdate);
            Assert.True(removedAfterUpdate);
        }
    }
}
