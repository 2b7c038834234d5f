/*
 * Checks the shared host just after it has started: the port file holds the port the host listens
 * on, and the keyboard plugged in at start can be read over HTTP.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Altevex.Tests.BackgroundProcess
{
    [Collection(BackgroundProcessCollection.Name)]
    public class HostStartTests
    {
        private readonly BackgroundProcessHost _host;

        public HostStartTests(BackgroundProcessHost host)
        {
            _host = host;
        }

        [Fact]
        public async Task The_started_process_stores_its_port_and_answers_there()
        {
            // The port the host listens on must match the one it stored in the shared port file.
            Assert.Equal(_host.Port, _host.PortInFile);
            // The body is a JSON string, so the expected text keeps its quotes.
            Assert.Equal("\"Yep\"", await _host.Http.GetStringAsync("api/device"));
        }

        [Fact]
        public async Task The_device_plugged_in_at_start_is_connected_and_read_over_http()
        {
            var state = JObject.Parse(await _host.Http.GetStringAsync("api/device/3a56/state"));
            var firmware = JObject.Parse(await _host.Http.GetStringAsync("api/device/3a56/firmwareversion"));

            Assert.Equal(1, (int)state["connectionStatus"]);
            Assert.Equal(100, (int)firmware["version"]);
        }
    }
}
