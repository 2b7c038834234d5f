/*
 * Connects to the local server's device-callback hub and forwards encoder-wheel messages to the
 * callback passed to Start. It uses the same retry loop as the device-status client. Failures
 * other than cancellation refresh the server address and retry after 200 ms, until a connection
 * starts or the token is cancelled.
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
    public class EncoderWheelSignalRClient : IEncoderWheelSignalRClient
    {
        private readonly ILocalServerAddressProvider _serverAddressProvider;

        private HubConnection _hubConnection;

        public EncoderWheelSignalRClient(ILocalServerAddressProvider serverAddressProvider)
        {
            _serverAddressProvider = serverAddressProvider;
        }

        public async Task Start(Action<EncoderWheelSignalRMessage> encoderWheelAction,
            CancellationToken cancellationToken)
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

                    // The handler is attached only after the connection from this attempt has
                    // started.
                    _hubConnection.On<EncoderWheelSignalRMessage>(SignalRMessageNames.EncoderWheelMessage, encoderWheelAction);

                    // If all is OK, exit the loop.
                    break;
                }
                catch (TaskCanceledException)
                {
                    // Cancellation during StartAsync ends Start without retrying.
                    break;
                }
                catch
                {
                    // Refreshing first lets the next ConstructHubUrl call pick up a changed server
                    // address.
                    await _serverAddressProvider.RefreshServerAddress();
                    await Task.Delay(200, cancellationToken);
                }

            }

        }

        private async Task<string> ConstructHubUrl()
        {
            // The hub path is appended to the address the provider currently reports.
            return await _serverAddressProvider.GetServerAddress() + "/hubs/devicecallback";
        }

    }
}
