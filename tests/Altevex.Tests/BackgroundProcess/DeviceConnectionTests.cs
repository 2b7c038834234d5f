/*
 * Plugs the mouse into the shared host and listens on the device-status SignalR hub. A link-lost
 * report from the mouse must reach subscribers as Disconnected. After the mouse is pulled out, its
 * firmware version endpoint must fail with 500.
 */
using System.Net;
using System.Threading.Tasks;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Abstractions.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace Altevex.Tests.BackgroundProcess
{
    [Collection(BackgroundProcessCollection.Name)]
    public class DeviceConnectionTests
    {
        private readonly BackgroundProcessHost _host;

        public DeviceConnectionTests(BackgroundProcessHost host)
        {
            _host = host;
        }

        [Fact]
        public async Task A_device_plugged_in_and_pulled_out_while_running_comes_and_goes_and_its_link_reports_reach_the_hub()
        {
            // Only the first message counts; TrySetResult ignores any later ones.
            var statusChange = new TaskCompletionSource<ConnectionStatusChangeSignalRMessage>();
            // Connects through the port named in the shared port file, which the SignalR hub is
            // reached by.
            await using var hub = new HubConnectionBuilder().WithUrl($"http://127.0.0.1:{_host.PortInFile}/hubs/devicestatus").Build();
            hub.On<ConnectionStatusChangeSignalRMessage>("SendConnectionStatusChange", message => statusChange.TrySetResult(message));
            // The hub is started before the mouse is plugged in, so no status message can be
            // missed.
            await hub.StartAsync();

            _host.PlugIn(BackgroundProcessHost.Keyboard, BackgroundProcessHost.Mouse);
            var pluggedIn = await Poll.Eventually(() => _host.Http.GetAsync("api/device/3a3a/firmwareversion"), r => r.IsSuccessStatusCode);
            // The mouse tells over its callback that its link is gone (E6 xx 04 xx 00).
            var reported = _host.Report(0x3a3a, 0xE6, 0, 0x04, 0, 0x00, 0, 0, 0);
            // Throws TimeoutException if no status change arrives within 10 seconds.
            var message = await statusChange.Task.WaitAsync(System.TimeSpan.FromSeconds(10));
            // Restores the keyboard-only state the other tests of the collection expect.
            _host.PlugIn(BackgroundProcessHost.Keyboard);
            var pulledOut = await Poll.Eventually(() => _host.Http.GetAsync("api/device/3a3a/firmwareversion"), r => !r.IsSuccessStatusCode);

            Assert.Equal(HttpStatusCode.OK, pluggedIn.StatusCode);
            Assert.True(reported);
            Assert.Equal(("3a3a", ConnectionStatus.Disconnected), (message.Pid, message.Status));
            Assert.Equal(HttpStatusCode.InternalServerError, pulledOut.StatusCode);
        }
    }
}
