using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.LocalData;
using Altevex.BackgroundProcess.LocalData.EfCore;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.IPC.Contracts;

namespace Altevex.BackgroundProcess.Services
{
    /// <summary>
    /// Starts the jobs of the background process when the host starts: brings the database up to
    /// the latest migration, starts the device connection handling (plugged-in devices, USB
    /// watcher, device event loop) and the named-pipe servers; stops the device handling and the
    /// pipe servers when the host stops. A job that fails to start is logged and the others are
    /// started all the same.
    /// </summary>
    public class BackgroundApplicationService : IHostedService
    {
        private readonly DeviceConfigStorageContext _storageContext;
        private readonly IDeviceConnectionHandler _deviceConnectionHandler;
        private readonly IIPcHandler<PortNegotiationContract> _portNegotiationServer;
        private readonly ILogger<BackgroundApplicationService> _logger;
        private readonly CancellationTokenSource _pipeServerCancellation = new CancellationTokenSource();

        public BackgroundApplicationService(DeviceConfigStorageContext storageContext,
                                            IDeviceConnectionHandler deviceConnectionHandler,
                                            IIPcHandler<PortNegotiationContract> portNegotiationServer,
                                            ILogger<BackgroundApplicationService> logger)
        {
            _storageContext = storageContext;
            _deviceConnectionHandler = deviceConnectionHandler;
            _portNegotiationServer = portNegotiationServer;
            _logger = logger;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            try
            {
                new DbContextMigrator().RunMigrations(_storageContext);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unable to migrate the database");
            }

            try
            {
                await _deviceConnectionHandler.Start();
                _logger.LogInformation("Device connection handling started");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unable to start the device connection handling");
            }

            try
            {
                await _portNegotiationServer.StartReader(_pipeServerCancellation.Token);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Unable to start the pipe server for {nameof(PortNegotiationContract)}; clients read the port from the port file");
            }
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            _pipeServerCancellation.Cancel();

            try
            {
                _deviceConnectionHandler.Stop();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unable to stop the device connection handling");
            }

            return Task.CompletedTask;
        }
    }
}
