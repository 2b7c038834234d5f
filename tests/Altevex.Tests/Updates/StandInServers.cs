using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using UpdateServers;

namespace Altevex.Tests.Updates
{
    /// <summary>
    /// The stand-in update, content delivery and contact-form servers (stubs/UpdateServers), started
    /// in-process on a free port of 127.0.0.1 with their shipped data, or with the given update data
    /// file.
    /// </summary>
    internal sealed class StandInServers : IAsyncDisposable
    {
        private readonly WebApplication _app;

        private StandInServers(WebApplication app)
        {
            _app = app;
        }

        /// <summary>E.g. http://127.0.0.1:41234/ (with the trailing slash relative routes need).</summary>
        public Uri BaseUri => new Uri(_app.Urls.First().TrimEnd('/') + "/");

        /// <summary>The update data file the servers ship.</summary>
        public static string ShippedUpdateData => Path.Combine(AppContext.BaseDirectory, "serverdata", "updates.json");

        public static async Task<StandInServers> Start(string updateDataFile = null)
        {
            var args = new[] { "--urls", "http://127.0.0.1:0", "--UpdateData", updateDataFile ?? ShippedUpdateData };
            var app = UpdateServersProgram.Build(args);
            await app.StartAsync();
            return new StandInServers(app);
        }

        public async ValueTask DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }
    }
}
