/*
 * Connects to the local server's device-status hub and forwards connection, profile and DPI-level
 * messages to the callbacks given to Start. Start keeps trying until a connection starts or the
 * token is cancelled. After any other failure it asks the address provider to refresh the server
 * address and waits 200 ms before building a fresh connection, so each attempt uses the latest
 * address.
 */
#region Using Directives

using System;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Altevex.AltevexApplication.Abstractions;
using Altevex.SharedCore.Abstractions.SignalR;
using Altevex.SharedCore.IPC;

#endregion

namespace Altevex.Infrastructure.SignalRClients
{
    public class DeviceStatusSignalRClient : IDeviceStatusSignalRClient
    {
        private readonly ILocalServerAddressProvider _serverAddressProvider;

        /// <summary>
        /// Replaced on every attempt; once Start succeeds it holds the started connection carrying
        /// the three handlers.
        /// </summary>
        private HubConnection _hubConnection;

        public DeviceStatusSignalRClient(ILocalServerAddressProvider serverAddressProvider)
        {
            _serverAddressProvider = serverAddressProvider;
        }

        public async Task Start(Action<ConnectionStatusChangeSignalRMessage> connectionChangeAction,
            Action<ProfileChangeSignalRMessage> profileChangeAction,
            Action<DpiLevelChangeSignalRMessage> dpiLevelChangeAction, CancellationToken cancellationToken)
        {

            while (!cancellationToken.IsCancellationRequested)
            {

                try
                {
                    var hubUrl = await ConstructHubUrl();
                    _hubConnection = new HubConnectionBuilder()
                        .WithUrl(hubUrl)
                        .AddJsonProtocol()
                        .Build();

                    await _hubConnection.StartAsync(cancellationToken);

                    // Handlers are attached only to the connection from the attempt that started
                    // successfully.
                    _hubConnection.On<ConnectionStatusChangeSignalRMessage>(SignalRMessageNames.ConnectionMessage, connectionChangeAction);
                    _hubConnection.On<ProfileChangeSignalRMessage>(SignalRMessageNames.ProfileMessage, profileChangeAction);
                    _hubConnection.On<DpiLevelChangeSignalRMessage>(SignalRMessageNames.DpiLevelMessage, dpiLevelChangeAction);

                    // If all is OK, exit the loop.
                    break;
                }
                catch (TaskCanceledException)
                {
                    // Cancellation during StartAsync ends Start without another attempt.
                    break;
                }
                catch
                {
                    // Any other failure, such as an unreachable address or a failure to build the
                    // URL, refreshes the address before the next try.
                    await _serverAddressProvider.RefreshServerAddress();
                    await Task.Delay(200, cancellationToken);
                }

            }

        }

        private async Task<string> ConstructHubUrl()
        {
            // Rebuilt on each attempt from the provider's current address.
            return await _serverAddressProvider.GetServerAddress() + "/hubs/devicestatus";
        }

    }
}
