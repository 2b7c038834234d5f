using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceMetadata.Models.Serialization;
using Newtonsoft.Json;

namespace Altevex.Infrastructure.Http
{
    /// <summary>
    /// Asks the content service for application updates, firmware versions and device metadata.
    /// Routes are relative, so they resolve against the HttpClient's BaseAddress; an API key header,
    /// when there is one, is set on the HttpClient by whoever configures it. Failures are logged and
    /// answered as "nothing known" instead of thrown, because the background checks that call this
    /// end on an exception.
    /// </summary>
    public class CmsHttpClient : ICmsHttpClient
    {
        private readonly HttpClient             _httpClient;
        private readonly ILogger<CmsHttpClient> _logger;

        private const string SoftwareUpdateUri = "api/software/update";
        private const string FirmwareUri       = "api/firmware";
        private const string MetadataUri       = "api/metadata";

        public CmsHttpClient(HttpClient httpClient, ILogger<CmsHttpClient> logger)
        {
            _httpClient = httpClient;
            _logger     = logger;
        }

        /// <summary>
        /// GET api/metadata?pids=a,b; an empty list when the service cannot be asked.
        /// </summary>
        public async Task<IEnumerable<DeviceResourceDto>> GetDeviceMetadata(IEnumerable<string> devicePidList)
        {
            var pids = Uri.EscapeDataString(string.Join(",", devicePidList));
            var result = await Get<List<DeviceResourceDto>>($"{MetadataUri}?pids={pids}").ConfigureAwait(false);

            return result ?? new List<DeviceResourceDto>();
        }

        /// <summary>
        /// GET api/metadata/{pid}/version; 0 when the service knows no metadata for the PID.
        /// </summary>
        public async Task<int> GetLatestMetadataVersion(string devicePid)
        {
            return await Get<int>($"{MetadataUri}/{Uri.EscapeDataString(devicePid)}/version").ConfigureAwait(false);
        }

        /// <summary>
        /// GET api/firmware/{pid}?currentVersion=n; null when the service knows no firmware for the
        /// PID, which the caller maps to an unknown device.
        /// </summary>
        public async Task<FirmwareVersionDto> GetDeviceFirmwareVersion(string devicePid, int currentLocalVersion)
        {
            return await Get<FirmwareVersionDto>($"{FirmwareUri}/{Uri.EscapeDataString(devicePid)}?currentVersion={currentLocalVersion}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// GET api/software/update?currentVersion=v; the service answers 204 when it has nothing
        /// newer, which gives the shared NoUpdateAvailable the caller compares against.
        /// </summary>
        public async Task<AvailableSoftwareUpdateDto> GetAltevexSoftwareUpdate(string currentVersion)
        {
            var result = await Get<AvailableSoftwareUpdateDto>($"{SoftwareUpdateUri}?currentVersion={Uri.EscapeDataString(currentVersion)}")
                .ConfigureAwait(false);

            return result ?? AvailableSoftwareUpdateDto.NoUpdateAvailable;
        }

        /// <summary>
        /// The default of T for 204, 404 and any failure (logged); otherwise the JSON body.
        /// </summary>
        private async Task<T> Get<T>(string requestUri)
        {
            try
            {
                using var response = await _httpClient.GetAsync(requestUri).ConfigureAwait(false);

                if (response.StatusCode == HttpStatusCode.NoContent || response.StatusCode == HttpStatusCode.NotFound)
                {
                    _logger.LogInformation($"Content service has nothing for '{requestUri}' ({(int)response.StatusCode}).");
                    return default;
                }

                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogError($"Content service request '{requestUri}' failed: {response.StatusCode} | {response.ReasonPhrase}");
                    return default;
                }

                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                return JsonConvert.DeserializeObject<T>(content, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            catch (Exception ex)
            {
                // Timeouts (TaskCanceledException), transport errors and malformed bodies alike.
                _logger.LogError(ex, $"Error requesting '{requestUri}' from the content service.");
                return default;
            }
        }
    }
}
