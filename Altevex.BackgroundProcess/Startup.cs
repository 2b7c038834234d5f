/*
 * Configures the web host: registers controllers with Newtonsoft JSON and SignalR, maps the
 * controllers and the two device hubs, and once the application has started logs the listening
 * addresses and passes the port of the first one to IPortNegotiationWriter.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Altevex.SharedCore.Abstractions;

namespace Altevex.BackgroundProcess
{
    public class Startup
    {
        /// <summary>
        /// This method gets called by the runtime. Use this method to add services to the container.
        /// </summary>
        /// <param name="services"></param>
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllers()
                .AddNewtonsoftJson();
            services.AddSignalR();
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app,
                              IHostApplicationLifetime lifetime,
                              ILogger<Startup> logger,
                              IPortNegotiationWriter portNegotiationWriter)
        {
            // Deferred to ApplicationStarted because the server fills in its address list only
            // once it is listening, so reading it during Configure could find it empty.
            lifetime.ApplicationStarted.Register(() => LogAddress(app, logger, portNegotiationWriter));

            app.UseRouting();


            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                endpoints.MapHub<SignalR.DeviceCallbackHub>("/hubs/devicecallback");
                endpoints.MapHub<SignalR.DeviceStatusCallbackHub>("/hubs/devicestatus");
            });
        }

        private void LogAddress(
            IApplicationBuilder app,
            ILogger<Startup> logger,
            IPortNegotiationWriter portNegotiation)
        {
            var addressFeature = app.ServerFeatures.Get<IServerAddressesFeature>();

            if (addressFeature == null)
            {
                logger.LogWarning("Requested server address feature not available");
                return;
            }

            logger.LogInformation($"Server listening on: {string.Join(", ", addressFeature.Addresses)}");

            // Only the first address supplies the stored port, even when several are listed.
            var address = addressFeature.Addresses.FirstOrDefault();
            if (address != null)
            {
                var portstring = address.Split(":").LastOrDefault()?.Replace("/", "");
                if (portstring != null
                    && ushort.TryParse(portstring, out var port))
                {
                    portNegotiation.StoreNegotiatedPort(port);
                }
            }
        }
    }
}
