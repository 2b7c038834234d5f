/*
 * Reads and sets a device's lighting configuration through the local background server at
 * "{address}/api/device/{pid}/lightconfig". Both methods try once. If that attempt times out,
 * which HttpClient reports as TaskCanceledException, they refresh the cached server address and
 * try once more at the new path. Failures are logged and become NoConfig or false, so callers
 * never see an exception from these methods.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.Abstractions;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.SharedCore.IPC.Contracts;
using Newtonsoft.Json;

namespace Altevex.Infrastructure.IPC
{
    public class LightingConfigurationHttpClient : ILightConfigurationChangeClient
    {
        private const string EndpointPath = "api/device";
        
        private readonly HttpClient _httpClient;
        private readonly ILogger<LightingConfigurationHttpClient> _logger;
        private readonly ILocalServerAddressProvider _serverAddressProvider;

        public LightingConfigurationHttpClient(HttpClient httpClient,
            ILogger<LightingConfigurationHttpClient> logger,
            ILocalServerAddressProvider serverAddressProvider)
        {
            _httpClient = httpClient;
            _logger = logger;
            _serverAddressProvider = serverAddressProvider;
        }

        /// <summary>
        /// Retrieves the configuration of the device.
        /// </summary>
        /// <param name="pid">Unique identifier of the device.</param>
        /// <returns>The headset's current configuration set.</returns>
        public async Task<DeviceLightConfiguration> Get(string pid)
        {
            try
            {
                var fullPath = await ConstructFullEndpointPath(pid).ConfigureAwait(false);

                try
                {
                    return await GetConfigurationFromServer(fullPath).ConfigureAwait(false);
                }
                catch (TaskCanceledException tce)
                {
                    _logger.LogWarning(tce,
                        $"Config request to background service for device '{pid}' timed out. Invalidating address cache.");
                    await _serverAddressProvider.RefreshServerAddress().ConfigureAwait(false);
                }

                // Reached only after a timeout; the address has been refreshed, so the path is
                // rebuilt before the single retry.
                fullPath = await ConstructFullEndpointPath(pid).ConfigureAwait(false);
                return await GetConfigurationFromServer(fullPath).ConfigureAwait(false);
            }
            catch (System.Exception e)
            {
                _logger.LogError(e, "Unable to retrieve light configuration");
                return DeviceLightConfiguration.NoConfig;
            }
        }

        /// <summary>
        /// Sets the headset's light settings for every lighting mode.
        /// </summary>
        /// <param name="pid">Unique identifier of the device.</param>
        /// <param name="change">light settings.</param>
        public async Task<bool> Set(string pid, IConfigurationChange change)
        {
            // The change is not posted bare; it is wrapped in a contract that carries the pid and
            // the ChangeLightConfiguration command type.
            var changeWrapper = new LightConfigurationContract(pid, CommandType.ChangeLightConfiguration, change);
            var requestBody = CreateRequestContent(changeWrapper);
            var fullPath = await ConstructFullEndpointPath(pid).ConfigureAwait(false);
            try
            {
                var response = await _httpClient.PostAsync(fullPath, requestBody).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (TaskCanceledException tce)
            {
                _logger.LogWarning(tce, "Set config request failed, invalidating server address cache");
                await _serverAddressProvider.RefreshServerAddress().ConfigureAwait(false);
            }
            catch (System.Exception e)
            {
                _logger.LogError(e, $"Unable to change configuration on device {pid}");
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
                _logger.LogError(e, $"Unable to change configuration on device {pid}");
                return false;
            }
        }

        private async Task<string> ConstructFullEndpointPath(string pid)
        {
            return $"{await _serverAddressProvider.GetServerAddress().ConfigureAwait(false)}/{EndpointPath}/{pid}/lightconfig";
        }

        /// <summary>
        /// A non-success status throws here, and the callers' catch blocks deal with it. A body
        /// that deserializes to null is returned as null.
        /// </summary>
        private async Task<DeviceLightConfiguration> GetConfigurationFromServer(string fullPath)
        {
            var response = await _httpClient.GetAsync(fullPath).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            var configuration = JsonConvert
                .DeserializeObject<DeviceLightConfiguration>(content);

            return configuration;
        }

        private static StringContent CreateRequestContent<T>(T request)
        {
            return new StringContent(JsonConvert.SerializeObject(request),
                Encoding.UTF8, "application/json");
        }
    }
}
