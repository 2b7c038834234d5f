/*
 * Wraps the local background server's device-profile HTTP endpoints, so callers can read and
 * change profiles, equalizer settings and hardware slots without building requests themselves.
 * Each public method builds a path under "api/device/{pid}/profile". It runs the HTTP call through
 * one shared Polly retry policy and then checks the status code outside that policy. Where there
 * is a response body, it is deserialized with Newtonsoft.Json. GetFullPath asks the address
 * provider for the server base address inside every attempt, so a retry picks up an address that
 * has been refreshed in the meantime.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.ConfigureDevice.Profiles.Models;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.Profiles.Abstractions;
using Altevex.SharedCore.Entities.DeviceProfiles;
using Altevex.SharedCore.Entities.DeviceProfiles.Commands;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;
using Altevex.SharedCore.IPC.DTO.Commands;
using Altevex.SharedCore.IPC.DTO.Results;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;

namespace Altevex.Infrastructure.IPC
{
    public class DeviceProfileHttpClient : IDeviceProfileHttpClient
    {
        /// <summary>
        /// Every request path starts with this prefix and is then followed by the device pid, for
        /// example "api/device/{pid}/profile".
        /// </summary>
        private const string BaseEndpoint = "api/device";
        /// <summary>
        /// Stands in for a profile id in the path and addresses the profile that is currently
        /// active on the device.
        /// </summary>
        private const string ActiveProfileIdentifier = "active";
        private readonly HttpClient _httpClient;
        private readonly IFunctionAssignmentConverter _assignmentConverter;
        private readonly ILocalServerAddressProvider _serverAddressProvider;
        private readonly AsyncRetryPolicy _retryPolicy;

        public DeviceProfileHttpClient(
            HttpClient httpClient, 
            IFunctionAssignmentConverter assignmentConverter,
            ILocalServerAddressProvider serverAddressProvider)
        {
            _httpClient = httpClient;
            _assignmentConverter = assignmentConverter;
            _serverAddressProvider = serverAddressProvider;
            // Any exception triggers a retry, with waits of 500, 750 and 750 ms, so a call makes
            // at most four attempts and waits about 2 seconds in total. HttpClient does not throw
            // on 4xx or 5xx responses, so those return straight away and only fail later at
            // EnsureSuccessStatusCode, which is outside the policy and is never retried.
            _retryPolicy = Policy.Handle<Exception>().WaitAndRetryAsync(new[]
            {
                TimeSpan.FromMilliseconds(500),
                TimeSpan.FromMilliseconds(750),
                TimeSpan.FromMilliseconds(750),
            });
        }

        /// <summary>
        /// Reads the active profile of device pid and rebuilds it as a GenericDeviceProfile from
        /// the metadata, headset settings and equalizer of the returned DTO.
        /// </summary>
        public async Task<GenericDeviceProfile> GetActiveDeviceProfile(string pid)
        {
            var requestPath = $"{BaseEndpoint}/{pid}/profile/{ActiveProfileIdentifier}";

            var response = await _retryPolicy.ExecuteAsync(
                async () => await _httpClient.GetAsync(await GetFullPath(requestPath))).ConfigureAwait(false);
            // Throws HttpRequestException on a non-success status, after the retry policy has
            // already returned.
            response.EnsureSuccessStatusCode();
            var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            var profileResult = JsonConvert.DeserializeObject<DeviceProfileDto>(json);
            // If the body deserializes to null, the exception quotes at most the first 30
            // characters of it. A 12-character body is quoted whole, while a 500-character body is
            // cut to its first 30.
            if (profileResult == null) 
                throw new InvalidOperationException("The response could not be deserialized to a 'DeviceProfileDto':" + Environment.NewLine +
                                                    $"'{json.Substring(0, Math.Min(30, json.Length))}'");

            return new GenericDeviceProfile(profileResult.ProfileMetadata, 
                profileResult.HeadsetSettings, profileResult.Equalizer);
        }

        /// <summary>
        /// Changes the configuration of an equalizer band on the provided device
        /// </summary>
        /// <param name="pid">Unique identifier of the device</param>
        /// <param name="eqBandConfiguration">Equalizer configuration of a single band</param>
        public async Task UpdateEqualizerBandConfiguration(string pid,
            OutputEqConfiguration eqBandConfiguration)
        {
            // The band number appears both in the path and in the body as BandIndex. For band 3
            // the path ends in ".../profile/active/eq/bands/3".
            var requestPath = $"{BaseEndpoint}/{pid}/profile/{ActiveProfileIdentifier}/eq/bands/{eqBandConfiguration.Band}";
            var request = new EqualizerBandChangeDto
            {
                BandIndex = eqBandConfiguration.Band,
                Value = eqBandConfiguration.Value
            };
            // The content is built once before the retry, so every attempt posts the same
            // StringContent instance.
            var requestBody = CreateRequestContent(request);

            var response = await _retryPolicy.ExecuteAsync(
                async () => await _httpClient.PostAsync(await GetFullPath(requestPath), requestBody)).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Changes the state of the active profile's equalizer on the provided device
        /// </summary>
        /// <param name="pid">Unique identifier of the device</param>
        /// <param name="eqIsActive">true if the equalizer should be active, otherwise false.</param>
        public async Task UpdateEqualizerActiveState(string pid, bool eqIsActive)
        {
            var requestPath = $"{BaseEndpoint}/{pid}/profile/{ActiveProfileIdentifier}/eq/state";

            await GetFullPath(requestPath).ConfigureAwait(false);
            var request = new EqualizerStateChangeDto()
            {
                EqualizerIsActive = eqIsActive
            };
            var requestBody = CreateRequestContent(request);
            // Posts the on/off state to the active profile's ".../eq/state" endpoint.
            var response = await _retryPolicy.ExecuteAsync(
                async () => await _httpClient.PostAsync(await GetFullPath(requestPath), requestBody).ConfigureAwait(false));
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Returns a list of available profiles for the device.
        /// </summary>
        /// <param name="pid">Unique device identifier.</param>
        /// <returns>An instance of <see cref="AvailableDeviceProfiles"/></returns>
        public async Task<AvailableDeviceProfiles> GetDeviceProfiles(string pid)
        {
            var requestPath = $"{BaseEndpoint}/{pid}/profile";

            var response = await _retryPolicy.ExecuteAsync(
                async () => await _httpClient.GetAsync(await GetFullPath(requestPath))).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            var profiles =
                JsonConvert.DeserializeObject<AvailableDeviceProfiles>(content);

            // A body that deserializes to null is replaced by the NoProfiles value, so callers
            // never receive null.
            return profiles ?? AvailableDeviceProfiles.NoProfiles;
        }

        public async Task<int> GetHardwareProfileCount(string pid)
        {
            // The body is expected to be a bare JSON integer, such as "4" for four hardware slots.
            var requestPath = $"{BaseEndpoint}/{pid}/profile/slotcount";

            var response = await _retryPolicy.ExecuteAsync(
                async () => await _httpClient.GetAsync(await GetFullPath(requestPath))).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            return JsonConvert.DeserializeObject<int>(content);
        }

        public async Task<int> GetActiveHardwareProfile(string pid)
        {
            var requestPath = $"{BaseEndpoint}/{pid}/profile/hardwareactive";

            var response = await _retryPolicy.ExecuteAsync(
                async () => await _httpClient.GetAsync(await GetFullPath(requestPath))).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            // The result is the active hardware slot.
            return JsonConvert.DeserializeObject<int>(content);
        }

        /// <summary>
        /// Posts the create command to ".../profile/new" and returns the server's reference to the
        /// new profile.
        /// </summary>
        public async Task<DeviceProfileReference> CreateNewProfile(string pid, CreateProfileCommandDto createCommand)
        {
            var requestPath = $"{BaseEndpoint}/{pid}/profile/new";
            var requestBody = CreateRequestContent(createCommand);

            var response = await _retryPolicy.ExecuteAsync(
                async () => await _httpClient.PostAsync(await GetFullPath(requestPath), 
                    requestBody)).ConfigureAwait(false);

            response.EnsureSuccessStatusCode();

            var responseBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var responseObject = JsonConvert.DeserializeObject<DeviceProfileReference>(responseBody);

            // A null deserialization result throws ArgumentException instead of returning null.
            return responseObject ?? 
                   throw new ArgumentException("Unable to deserialize response containing new profile reference");
        }

        public async Task SwitchProfile(string pid, Guid selectedProfileId)
        {
            // This uses the same path as GetActiveDeviceProfile, but a POST with the chosen
            // profile id switches the active profile instead of reading it.
            var requestPath = $"{BaseEndpoint}/{pid}/profile/{ActiveProfileIdentifier}";

            var requestBody =
                CreateRequestContent(new ChangeActiveProfileCommandDto(selectedProfileId));

            var response = await ExecuteRequest(async () => 
                await _httpClient.PostAsync(await GetFullPath(requestPath), requestBody));

            response.EnsureSuccessStatusCode();
        }

        public async Task SwitchToHardwareProfile(string pid, int selectedProfileSlot)
        {
            // Hardware slots are addressed by an integer slot number sent in the body, not by a
            // profile Guid.
            var requestPath = $"{BaseEndpoint}/{pid}/profile/hardwareslot";

            var requestBody =
                CreateRequestContent(new ChangeHardwareProfileCommand(selectedProfileSlot));

            var response = await _retryPolicy.ExecuteAsync(
                async () => await _httpClient.PostAsync(await GetFullPath(requestPath), requestBody));

            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Saves the provided configurations on the device itself.
        /// </summary>
        /// <param name="pid">The device id of the target device.</param>
        /// <param name="configurationUpdate">Configuration changes.</param>
        public async Task UpdateCurrentProfileConfiguration(string pid,
            DeviceProfileConfigurationUpdateDto configurationUpdate)
        {
            // Sends the whole configuration update DTO to the active profile's
            // ".../configurationupdate" endpoint.
            var requestPath = $"{BaseEndpoint}/{pid}/profile/{ActiveProfileIdentifier}/configurationupdate";

            var requestBody = CreateRequestContent(configurationUpdate);

            var response = await ExecuteRequest(async () =>
                await _httpClient.PostAsync(await GetFullPath(requestPath), requestBody));

            response.EnsureSuccessStatusCode();
        }

        public async Task RenameProfile(string pid, Guid profileId, string newProfileName)
        {
            // The profile id and new name travel in the body, so the path has no profile id in it.
            var requestPath = $"{BaseEndpoint}/{pid}/profile/rename";
            var requestBody = CreateRequestContent(new RenameProfileCommandDto(profileId, newProfileName));

            var response = await ExecuteRequest(async () => 
                await _httpClient.PostAsync(await GetFullPath(requestPath), requestBody));

            response.EnsureSuccessStatusCode();
        }

        public async Task DeleteProfile(string pid, Guid selectedProfileId)
        {
            // The Guid uses its default hyphenated format in the path, and the DELETE has no body.
            var requestPath = $"{BaseEndpoint}/{pid}/profile/{selectedProfileId}";

            var response = await ExecuteRequest(async () =>
                await _httpClient.DeleteAsync(await GetFullPath(requestPath)));

            response.EnsureSuccessStatusCode();
        }

        private async Task<string> GetFullPath(string requestPath)
        {
            return $"{await _serverAddressProvider.GetServerAddress().ConfigureAwait(false)}/{requestPath}";
        }

        /// <summary>
        /// Serializes the request with Newtonsoft.Json into a UTF-8 body with the application/json
        /// media type.
        /// </summary>
        private static StringContent CreateRequestContent<T>(T request) where T : class
        {
            return new StringContent(JsonConvert.SerializeObject(request), 
                Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Runs the request factory under the shared retry policy. It behaves the same as calling
        /// _retryPolicy.ExecuteAsync directly, as the other methods do.
        /// </summary>
        private async Task<HttpResponseMessage> ExecuteRequest(Func<Task<HttpResponseMessage>> action)
        {
            return await _retryPolicy.ExecuteAsync(async () =>
            {
                return await action();
            }).ConfigureAwait(false); 
        }
    }
}
