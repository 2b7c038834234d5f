/*
 * Sends GET requests to the local server by relative path, wrapping each in a retry policy and
 * handing back the raw response for the caller to check.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Abstractions;
using Polly;
using Polly.Retry;

namespace Altevex.Infrastructure.IPC.Services;

public class BaseLocalhostClient : IBaseLocalhostClient
{
    private readonly HttpClient _client;
    private readonly ILocalServerAddressProvider _serverAddressProvider;
    private readonly AsyncRetryPolicy _retryPolicy;

    public BaseLocalhostClient(HttpClient client, ILocalServerAddressProvider serverAddressProvider)
    {
        _client = client;
        _serverAddressProvider = serverAddressProvider;
        _retryPolicy = Policy.Handle<Exception>().WaitAndRetryAsync(new[]
        {
            TimeSpan.FromMilliseconds(500d),
            TimeSpan.FromMilliseconds(750d),
            TimeSpan.FromMilliseconds(750d)
        });
    }

    public async Task<HttpResponseMessage> GetAsync(string relativePath)
    {
        // Address lookup runs inside the retried lambda, so each attempt re-resolves the server
        // address. Only thrown exceptions are retried, up to three more times after 500, 750 and
        // 750 ms, while error status codes come back unretried.
        return await _retryPolicy.ExecuteAsync(async () => await ExecuteGetRequest(relativePath).ConfigureAwait(false)).ConfigureAwait(false);
    }

    private async Task<HttpResponseMessage> ExecuteGetRequest(string relativePath)
    {
        var getAddress = await GetFullPath(relativePath).ConfigureAwait(false);
        return await _client.GetAsync(getAddress);
    }
    
    private async Task<string> GetFullPath(string requestPath)
    {
        var baseAddress = await _serverAddressProvider.GetServerAddress().ConfigureAwait(false);
        return baseAddress + "/" + requestPath;
    }
}
