/*
 * Downloads a driver archive from StandInServers through the external driver request handler, then
 * asks the handler to run the update from the downloaded location. The process-execution
 * background service carries out the run and reports a ProcessStatusNotification. The recorder
 * catches that notification by its correlation id, and the test checks the installer's name, its
 * success, and the file left beside it.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate;
using Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Commands;
using Altevex.AltevexApplication.ExecuteProcess.Events;
using Altevex.AltevexApplication.ExecuteProcess.Models;
using Altevex.AltevexApplication.ExecuteProcess.Services;
using Xunit;

namespace Altevex.Tests.Updates
{
    [Collection(UpdateTestsCollection.Name)]
    public class ExternalDriverTests
    {
        [Fact]
        public async Task The_driver_archive_is_downloaded_unpacked_and_its_installer_run()
        {
            await using var servers = await StandInServers.Start();
            // The recorder collects every ProcessStatusNotification for the WaitFor call below.
            using var host = UpdateHost.Build(servers.BaseUri, services => services.AddRecorder<ProcessStatusNotification>());
            var handler = host.Services.GetRequiredService<IExternalDriverRequestHandler>();
            using var stop = new CancellationTokenSource();
            // Started before the update request, so a running service is there to execute the
            // installer.
            await host.StartHostedService<ExecuteProcessBackgroundService>(stop.Token);
            var correlationId = Guid.NewGuid();

            var download = await handler.DownloadAvailableUpdate(
                new DownloadDeviceExternalDriverCommand("3a56", new Uri(servers.BaseUri, "content/driver/StandInAudioDriver.zip")), CancellationToken.None);
            await handler.PerformDriverUpdate(download.Location, correlationId);
            // WaitFor waits up to fifteen seconds for the status that carries this run's
            // correlation id.
            var status = await host.Services.GetRequiredService<NotificationRecorder<ProcessStatusNotification>>()
                .WaitFor(x => x.ProcessStatus.CorrelationId == correlationId, TimeSpan.FromSeconds(15));
            stop.Cancel();

            Assert.True(download.Success, download.ErrorMessage);
            Assert.Equal("StandInAudioDriverSetup.exe", Path.GetFileName(status.ProcessStatus.ProcessName));
            Assert.Equal(ProcessExecuterStatus.Success, status.ProcessStatus.ProcessExecuterStatus);
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(status.ProcessStatus.ProcessName), "installed.txt")));
        }
    }
}
