/*
 * Tests the update flow end to end against servers started by StandInServers and a host built by
 * UpdateHost. The first test writes the running version into a temp data file, starts the notifier
 * and scheduler services, waits through AnsweredSignal for the first check's response, then raises
 * the offered version and queues one more check, expecting exactly one notification, for the newer
 * version. The second test reads the offered release from the client, downloads it through the
 * handler, runs it, and waits for the process status carrying its own correlation id.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.BackgroundUpdateCheck.Commands;
using Altevex.AltevexApplication.BackgroundUpdateCheck.Schedule;
using Altevex.AltevexApplication.BackgroundUpdateCheck.UpdateCheck;
using Altevex.AltevexApplication.ExecuteProcess.Events;
using Altevex.AltevexApplication.ExecuteProcess.Models;
using Altevex.AltevexApplication.ExecuteProcess.Services;
using Altevex.AltevexApplication.SoftwareUpdate;
using Altevex.AltevexApplication.SoftwareUpdate.Commands;
using Altevex.AltevexApplication.SoftwareUpdate.Events;
using Altevex.SharedCore.Messaging.Channels;
using Xunit;

namespace Altevex.Tests.Updates
{
    [Collection(UpdateTestsCollection.Name)]
    public class SoftwareUpdateTests
    {
        /// <summary>
        /// Upper bound for every wait on a signal or a recorded notification, so a missing answer
        /// fails the test instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);

        [Fact]
        public async Task The_scheduled_check_publishes_nothing_while_the_server_offers_the_running_version_and_an_update_once_it_offers_a_newer_one()
        {
            // The file is handed to StandInServers.Start, and the test relies on rewriting it to
            // change the version the servers offer.
            var data = Path.GetTempFileName();
            await using var servers = await StandInServers.Start(data);
            var firstCheckAnswered = new TaskCompletionSource();
            using var host = UpdateHost.Build(servers.BaseUri, services =>
            {
                services.AddRecorder<AltevexSoftwareUpdateAvailableNotification>();
                // The typed client's own settings, plus a signal once the first answer is back.
                services.AddHttpClient(nameof(ICmsHttpClient)).AddHttpMessageHandler(() => new AnsweredSignal(firstCheckAnswered));
            });
            // The offer starts at the host's own running version, so the first scheduled check
            // should find nothing newer to report.
            var version = Version.Parse(host.Services.GetRequiredService<IApplicationVersionProvider>().GetApplicationVersion());
            WriteOfferedVersion(data, version.ToString());
            var notifications = host.Services.GetRequiredService<NotificationRecorder<AltevexSoftwareUpdateAvailableNotification>>();
            using var stop = new CancellationTokenSource();

            // Both services keep running until stop is cancelled.
            await host.StartHostedService<UpdateNotifierBackgroundService>(stop.Token);
            await host.StartHostedService<UpdateCheckSchedulerBackgroundService>(stop.Token);
            // Rewriting the file only after the first response has arrived keeps the first check
            // from seeing the newer version.
            await firstCheckAnswered.Task.WaitAsync(Timeout);
            var newer = new Version(version.Major + 1, 0, 0).ToString();
            WriteOfferedVersion(data, newer);
            // Checks run one after the other, so this one's answer comes after the first one's.
            await host.Services.GetRequiredService<ICommandChannelWriter<ScheduledUpdateCheckCommand>>()
                .WriteAsync(new ScheduledUpdateCheckCommand(ScheduledUpdateCheckType.AltevexSoftwareUpdate));
            // Any notification matches, since only the second check offers a version newer than
            // the running one.
            var notification = await notifications.WaitFor(_ => true, Timeout);
            stop.Cancel();

            // Single also shows that the first check, which offered the running version, published
            // nothing.
            Assert.Single(notifications.Received);
            Assert.Equal(newer, notification.Version);
            Assert.Equal(new Uri(servers.BaseUri, "content/app/AltevexSetup.zip"), notification.Location);
        }

        [Fact]
        public async Task The_offered_release_is_downloaded_and_its_installer_run_under_the_callers_correlation_id()
        {
            await using var servers = await StandInServers.Start();
            using var host = UpdateHost.Build(servers.BaseUri, services => services.AddRecorder<ProcessStatusNotification>());
            var handler = host.Services.GetRequiredService<IAltevexSoftwareUpdateRequestHandler>();
            using var stop = new CancellationTokenSource();
            await host.StartHostedService<ExecuteProcessBackgroundService>(stop.Token);
            var offered = await host.Services.GetRequiredService<ICmsHttpClient>().GetAltevexSoftwareUpdate("1.0.0.0");
            // A fresh id lets the wait pick out this run's status from any other recorded process
            // statuses.
            var correlationId = Guid.NewGuid();

            var download = await handler.DownloadAvailableUpdate(new DownloadAltevexSoftwareUpdateCommand(offered.Version, new Uri(offered.Location)), CancellationToken.None);
            await handler.PerformSoftwareUpdate(download.Location, correlationId);
            var status = await host.Services.GetRequiredService<NotificationRecorder<ProcessStatusNotification>>()
                .WaitFor(x => x.ProcessStatus.CorrelationId == correlationId, Timeout);
            stop.Cancel();

            Assert.True(download.Success);
            Assert.Equal(ProcessExecuterStatus.Success, status.ProcessStatus.ProcessExecuterStatus);
            // The installer is expected to leave installed.txt beside the executed file, which
            // shows it actually ran.
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(status.ProcessStatus.ProcessName), "installed.txt")));
        }

        /// <summary>
        /// Starts from ShippedUpdateData on every call, so only software.version differs from the
        /// shipped data and earlier rewrites do not accumulate.
        /// </summary>
        private static void WriteOfferedVersion(string file, string version)
        {
            var data = JsonNode.Parse(File.ReadAllText(StandInServers.ShippedUpdateData));
            data["software"]["version"] = version;
            File.WriteAllText(file, data.ToJsonString());
        }

        /// <summary>Signals once the first response to the client has come back.</summary>
        private sealed class AnsweredSignal : DelegatingHandler
        {
            private readonly TaskCompletionSource _answered;

            public AnsweredSignal(TaskCompletionSource answered)
            {
                _answered = answered;
            }

            /// <summary>
            /// The signal fires when a response has come back, not when the request goes out.
            /// </summary>
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var response = await base.SendAsync(request, cancellationToken);
                // TrySetResult rather than SetResult, because every later response passes through
                // here too and the source can complete only once.
                _answered.TrySetResult();
                return response;
            }
        }
    }
}
