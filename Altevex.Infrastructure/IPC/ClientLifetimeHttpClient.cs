/*
 * Tells the local server about a change in this client's lifetime by posting a timestamped DTO as
 * JSON. The base address comes from the address provider. After a first failure from a timeout or
 * HTTP error, the cached address is refreshed and the request is sent once more. Set returns false
 * only if that second attempt fails.
 */
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.Abstractions;
using Altevex.SharedCore.IPC.DTO.Commands;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Altevex.Infrastructure.IPC
{
    public class ClientLifetimeHttpClient : IClientLifetimeHttpClient
    {
        private readonly HttpClient _httpClient;
        private readonly ILogger<ClientLifetimeHttpClient> _logger;
        private readonly ILocalServerAddressProvider _localServerAddressProvider;

        public const string EndpointPath = "api/application";

        public ClientLifetimeHttpClient(HttpClient httpClient, ILogger<ClientLifetimeHttpClient> logger, ILocalServerAddressProvider localServerAddressProvider)
        {
            _httpClient = httpClient;
            _logger = logger;
            _localServerAddressProvider = localServerAddressProvider;
        }

        public async Task<bool> Set(ClientLifetime lifetime)
        {
            var fullEndpointPath = await ConstructFullEndpointPath().ConfigureAwait(false);
            // The timestamp is local time with its offset, captured once so both attempts send the
            // same value.
            var newCounter = new ClientLifetimeDto(lifetime, DateTimeOffset.Now);
            var content = CreateRequestContent(newCounter);
            
            try
            {
                // N.B The first try may fail immediately after the local server came online try one more time
                var response = await _httpClient
                    .PostAsync(fullEndpointPath, content).ConfigureAwait(false);
                // Non-success status codes throw HttpRequestException, which this first catch
                // handles so the request is tried once more.
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception e) when (e is TaskCanceledException || e is HttpRequestException)
            {
                _logger.LogWarning(e, "Set lifetime request failed, invalidating server address cache");
                // Refreshing before the path is rebuilt lets the second attempt use an address
                // that may have changed since the first.
                await _localServerAddressProvider.RefreshServerAddress();
            }

            fullEndpointPath = await ConstructFullEndpointPath();

            // Try once more to deal with local server coming online
            try
            {
                var response = await _httpClient.PostAsync(fullEndpointPath, content).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Unable to send client lifetime message");
                return false;
            }
        }

        private async Task<string> ConstructFullEndpointPath()
        {
            var baseUri = await _localServerAddressProvider.GetServerAddress().ConfigureAwait(false);
            // The route is appended after a slash, so a base address ending in a slash would
            // produce a double slash.
            var fullEndpointPath = baseUri + "/api/application/lifetime";

            return fullEndpointPath;
        }

        private static StringContent CreateRequestContent<T>(T request)
        {
            // Serializes with Newtonsoft defaults and labels the body as UTF-8 JSON.
            return new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
        }
    }
}
