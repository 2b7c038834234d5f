/*
 * Reads and sets a device's function (key) assignments through the local background server at
 * "{address}/api/device/{pid}/assignments/". If a request times out, HttpClient raises
 * TaskCanceledException. Both methods then refresh the cached server address and try once more, on
 * the view that the server's port may have changed. Any other error is logged, and a fallback
 * value is returned instead of an exception.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.Abstractions;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities.KeyAssignment;
using Newtonsoft.Json;

namespace Altevex.Infrastructure.IPC
{
    public class KeyAssignmentConfigurationHttpClient : IKeyAssignmentConfigurationChangeClient
    {
        private const string DeviceEndpointPath = "api/device";
        private const string AssignmentsEndpoint = "assignments";

        private readonly HttpClient _httpClient;
        private readonly ILogger<KeyAssignmentConfigurationHttpClient> _logger;
        private readonly ILocalServerAddressProvider _serverAddressProvider;

        public KeyAssignmentConfigurationHttpClient(HttpClient httpClient,
            ILogger<KeyAssignmentConfigurationHttpClient> logger,
            ILocalServerAddressProvider serverAddressProvider)
        {
            _httpClient = httpClient;
            _logger = logger;
            _serverAddressProvider = serverAddressProvider;
        }

        /// <summary>
        /// Starts with an empty list so that a logged unexpected error yields an empty sequence
        /// instead of null. The retry after a timeout runs inside the catch block, so if it fails
        /// too, that exception goes to the caller.
        /// </summary>
        public async Task<IEnumerable<FunctionAssignment>> Get(string pid)
        {
            var fullPath = await ConstructFullEndpointPath(pid).ConfigureAwait(false);

            var result = new List<FunctionAssignment>() as IEnumerable<FunctionAssignment>;
            
            try
            {
                // The result can still be null if the server's body deserializes to null.
                result = await GetConfigurationFromServer<IEnumerable<FunctionAssignment>>(fullPath).ConfigureAwait(false);
            }
            catch (TaskCanceledException tce)
            {
                _logger.LogWarning(tce, 
                    $"Keyassignment config request to background service for device '{pid}' timed out. Invalidating address cache.");
                await _serverAddressProvider.RefreshServerAddress().ConfigureAwait(false);
                fullPath = await ConstructFullEndpointPath(pid).ConfigureAwait(false);

                result = await GetConfigurationFromServer<IEnumerable<FunctionAssignment>>(fullPath).ConfigureAwait(false);
            }
            catch (System.Exception e)
            {
                _logger.LogError(e, "Unexpected exception thrown while trying to get keyassignment config");
            }
            
            return result;
        }

        /// <summary>
        /// Sets a function assignment on the device.
        /// </summary>
        /// <param name="pid">Unique identifier of the device.</param>
        /// <param name="change">The function assignment to apply.</param>
        public async Task<bool> Set(string pid, FunctionAssignment change)
        {
            var requestBody = CreateRequestContent(change);
            var fullPath = await ConstructFullEndpointPath(pid).ConfigureAwait(false);
            try
            {
                var response = await _httpClient.PostAsync(fullPath, requestBody).ConfigureAwait(false);
                // A non-success status throws HttpRequestException here, which the general catch
                // turns into false without retrying.
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (TaskCanceledException tce)
            {
                _logger.LogWarning(tce, "Set keyassignment config request failed, invalidating server address cache");
                await _serverAddressProvider.RefreshServerAddress().ConfigureAwait(false);
            }
            catch (System.Exception e)
            {
                _logger.LogError(e, $"Unable to change keyassignment configuration on device {pid}");
                return false;
            }

            // retry once with new address
            fullPath = await ConstructFullEndpointPath(pid).ConfigureAwait(false);
            try
            {
                var response = await _httpClient.PostAsync(fullPath, requestBody).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (System.Exception e)
            {
                _logger.LogError(e, $"Unable to change keyassignment configuration on device {pid}");
                return false;
            }
        }

        private static StringContent CreateRequestContent<T>(T request)
        {
            return new StringContent(JsonConvert.SerializeObject(request),
                Encoding.UTF8, "application/json");
        }

        private async Task<string> ConstructFullEndpointPath(string pid)
        {
            return
                $"{await _serverAddressProvider.GetServerAddress().ConfigureAwait(false)}/{DeviceEndpointPath}/{pid}/{AssignmentsEndpoint}/";
        }

        private async Task<T> GetConfigurationFromServer<T>(string address) where T : class
        {
            var response = await _httpClient.GetAsync(address).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            var configuration = JsonConvert
                .DeserializeObject<T>(content);

            return configuration;
        }
    }
}
