using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Altevex.AltevexApplication.Abstractions;
using Altevex.SharedCore.IPC.DTO.Commands;

namespace Altevex.AltevexApplication.Services.BackgroundServiceHealth;

public class BackgroundProcessHealthcheckService : BackgroundService
{
    private readonly IClientLifetimeHttpClient _clientLifetimeHttpClient;
    private readonly IOptions<BackgroundServiceHealthCheckOptions> _options;

    public BackgroundProcessHealthcheckService(IClientLifetimeHttpClient clientLifetimeHttpClient,
        IOptions<BackgroundServiceHealthCheckOptions> options)
    {
        _clientLifetimeHttpClient = clientLifetimeHttpClient;
        _options = options;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // StartupDelay is taken as milliseconds; 0 continues at once. The stopping token is not
        // passed in, so a host shutdown does not cut the wait short.
        await Task.Delay(_options.Value.StartupDelay);

        // Reports a successful start-up once and then ends; the service does not check health
        // again afterwards.
        await _clientLifetimeHttpClient.Set(ClientLifetime.StartupSuccessful);
    }
}
