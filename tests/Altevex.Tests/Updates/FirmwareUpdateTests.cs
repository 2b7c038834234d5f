using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.FirmwareUpdate;
using Altevex.AltevexApplication.FirmwareUpdate.Commands;
using Altevex.AltevexApplication.FirmwareUpdate.Events;
using Altevex.AltevexApplication.FirmwareUpdate.Models;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Xunit;

namespace Altevex.Tests.Updates
{
    [Collection(UpdateTestsCollection.Name)]
    public class FirmwareUpdateTests
    {
        private const string Keyboard = "3a56";

        [Fact]
        public async Task The_stand_in_keyboards_newer_firmware_is_found_downloaded_and_installed_while_its_usb_events_are_ignored()
        {
            await using var servers = await StandInServers.Start();
            await using var provider = UpdateComposition.Build(servers.BaseUri, services => services.AddRecorder<DeviceFirmwareUpdateLifecycleEvent>());
            var devices = provider.GetRequiredService<IDeviceStateCollections>();
            var pids = provider.GetRequiredService<IVendorSupportedPidProvider>();
            var versions = provider.GetRequiredService<IFirmwareVersionProvider>();
            await devices.GetCatalogueDevices();

            var current = await versions.ReadCurrentDeviceFirmwareVersion(Keyboard);
            var latest = await versions.GetLatestAvailableFirmwareVersionForDevice(Keyboard, current);
            var download = await provider.GetRequiredService<IFirmwareRequestHandler>()
                .DownloadAvailableFirmwareUpdate(new DownloadFirmwareRequest(latest.FirmwareUpdateLocation, Keyboard), CancellationToken.None);
            // Unpacked as the WPF firmware workflow does; the device's own files are in attachedDevice.
            var firmwareFolder = Path.Combine(Path.GetTempPath(), "altevex-update-tests", Guid.NewGuid().ToString());
            ZipFile.ExtractToDirectory(download.Location, firmwareFolder);
            var reports = new ConcurrentQueue<(FirmwareUpdateState State, FirmwareUpdateResult Result, int Progress)>();
            // The device drops off the bus while it is flashed and comes back when done.
            void Progress(int pid, FirmwareUpdateState state, FirmwareUpdateResult result, int progress)
            {
                reports.Enqueue((state, result, progress));
                if (reports.Count == 1) UpdateComposition.WriteUsbDevices();
                if (result == FirmwareUpdateResult.Success) UpdateComposition.WriteUsbDevices(UpdateComposition.StandInKeyboardUsbId);
            }
            await provider.GetRequiredService<IFirmwareInstaller>().StartFirmwareUpdate(new[]
            {
                new PhysicalDeviceFirmwareUpdate(Keyboard, Progress, Path.Combine(firmwareFolder, "attachedDevice"),
                    await devices.GetFirmwareCommunicationForPid(Keyboard))
            });
            var stillKnownAfterUpdate = (await pids.GetSupportedPids()).Contains(Keyboard);
            // Handled again afterwards: unplugging it now removes it.
            UpdateComposition.WriteUsbDevices();
            var removedAfterUpdate = await Eventually(async () => !(await pids.GetSupportedPids()).Contains(Keyboard));
            UpdateComposition.WriteUsbDevices(UpdateComposition.StandInKeyboardUsbId);

            Assert.Equal(100, current);
            Assert.Equal(101, latest.UpdateVersion);
            Assert.Equal(DeviceFirmwareState.UpdateAvailable, new CurrentDeviceFirmwareState(Keyboard, current, latest).DeviceState);
            Assert.True(download.Success, download.ErrorMessage);
            Assert.Contains(reports, x => x.State == FirmwareUpdateState.InProgress && x.Progress == 60);
            Assert.Equal((FirmwareUpdateState.Completed, FirmwareUpdateResult.Success, 100), reports.Last());
            Assert.Equal(new[] { FirmwareUpdateLifecycleStage.UpdateStarting, FirmwareUpdateLifecycleStage.UpdateFinished },
                provider.GetRequiredService<NotificationRecorder<DeviceFirmwareUpdateLifecycleEvent>>().Received.Select(x => x.LifecycleStage));
            Assert.True(stillKnownAfterUpdate);
            Assert.True(removedAfterUpdate);
        }

        [Theory]
        [InlineData("3a3a", 100, DeviceFirmwareState.DeviceUpToDate)]
        [InlineData("3a56", 100, DeviceFirmwareState.UpdateAvailable)]
        [InlineData("3a56", 102, DeviceFirmwareState.UnknownVersion)]
        [InlineData("ffff", 100, DeviceFirmwareState.UnknownDevice)]
        public async Task The_firmware_state_follows_the_servers_latest_version(string pid, int current, DeviceFirmwareState expected)
        {
            await using var servers = await StandInServers.Start();
            await using var provider = UpdateComposition.Build(servers.BaseUri);

            var latest = await provider.GetRequiredService<IFirmwareVersionProvider>().GetLatestAvailableFirmwareVersionForDevice(pid, current);

            Assert.Equal(expected, new CurrentDeviceFirmwareState(pid, current, latest).DeviceState);
        }

        private static async Task<bool> Eventually(Func<Task<bool>> condition)
        {
            for (var i = 0; i < 100 && !await condition(); i++)
            {
                await Task.Delay(100);
            }

            return await condition();
        }
    }
}
