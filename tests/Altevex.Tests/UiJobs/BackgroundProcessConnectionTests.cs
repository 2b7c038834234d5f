using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.Services.BackgroundServiceHealth;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Xunit;
using Xunit.Abstractions;

namespace Altevex.Tests.UiJobs
{
    /// <summary>
    /// How the app finds the background process (the port: the negotiation pipe, which is not
    /// served here, then the port file) and tells it that it has started.
    /// </summary>
    [Collection(UiJobsCollection.Name)]
    public class BackgroundProcessConnectionTests
    {
        private readonly UiJobsFixture _fixture;

        public BackgroundProcessConnectionTests(UiJobsFixture fixture, ITestOutputHelper output)
        {
            _fixture = fixture;
            fixture.Output = output;
        }

        [Fact]
        public async Task The_port_is_negotiated_over_the_pipe_or_else_read_from_the_port_file()
        {
            // The app's address provider keeps what it read at the start: this background process.
            Assert.Equal($"http://localhost:{_fixture.Port}", await _fixture.Services.GetRequiredService<ILocalServerAddressProvider>().GetServerAddress());

            // Asked again: the pipe does not answer, so the port file's port is taken.
            var reader = _fixture.Services.GetRequiredService<IPortNegotiationReader>();
            Assert.Equal(_fixture.Port, await reader.GetNegotiatedPort());

            // Without a port file there is no port.
            var portFile = _fixture.Services.GetRequiredService<LocalDataStorageOptions>().HttpIpcOptionsPath;
            File.Move(portFile, portFile + ".away");
            try
            {
                await Assert.ThrowsAsync<InvalidOperationException>(() => reader.GetNegotiatedPort());
            }
            finally
            {
                File.Move(portFile + ".away", portFile);
            }
        }

        [Fact]
        public async Task The_health_check_tells_the_background_process_that_the_app_has_started()
        {
            // The app waits the configured delay first (10 s); here a short one.
            var healthCheck = (BackgroundService)ActivatorUtilities.CreateInstance(_fixture.Services, typeof(BackgroundProcessHealthcheckService),
                Options.Create(new BackgroundServiceHealthCheckOptions { StartupDelay = 100 }));

            await healthCheck.StartAsync(CancellationToken.None);
            await healthCheck.ExecuteTask;

            await Poll.Eventually(() => Task.FromResult(_fixture.BackgroundProcessLog
                .Any(line => line.Contains("POST") && line.Contains("/api/application/lifetime - 200"))), seen => seen);
            Assert.Contains(_fixture.BackgroundProcessLog, line => line.Contains("/api/application/lifetime - 200"));
        }
    }
}
