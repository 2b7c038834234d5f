/*
 * Reads a mouse's configuration and applies individual setting changes for a device pid through
 * the local server's HTTP API. Every request builds a path under
 * api/device/{pid}/mouseconfiguration, resolves the server address once, then sends through a
 * shared retry policy. Change bodies go out as UTF-8 JSON, and the server's reply is read as a
 * JSON boolean. Non-success status codes throw only after the retried call returns, since the
 * status check runs outside it.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.Profiles.Abstractions;
using Altevex.SharedCore.Entities.MouseConfiguration.Configuration;
using Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;

namespace Altevex.Infrastructure.IPC;

public class MouseDeviceConfigurationHttpClient : IMouseDeviceConfigurationHttpClient
{
    private const string BaseEndpoint = "api/device";
    private const string ControllerEndpoint = "mouseconfiguration";

    private readonly HttpClient _httpClient;
    private readonly ILocalServerAddressProvider _serverAddressProvider;
    private readonly AsyncRetryPolicy _retryPolicy;

    public MouseDeviceConfigurationHttpClient(HttpClient httpClient, ILocalServerAddressProvider serverAddressProvider)
    {
        _httpClient = httpClient;
        _serverAddressProvider = serverAddressProvider;
        // Retries on any thrown exception up to three times, waiting 500, 750 and 750 ms, so one
        // call makes at most four attempts with about two seconds of waiting. A response with an
        // error status is not an exception, so it is returned without a retry.
        _retryPolicy = Policy.Handle<Exception>().WaitAndRetryAsync(new[]
        {
            TimeSpan.FromMilliseconds(500d),
            TimeSpan.FromMilliseconds(750d),
            TimeSpan.FromMilliseconds(750d)
        });
    }

    public async Task<MouseConfiguration> GetMouseConfiguration(string pid)
    {
        // With no endpoint the path ends in a slash, e.g. pid 1234 gives
        // api/device/1234/mouseconfiguration/.
        var requestPath = GetRequestPath(pid);
        // The address is fetched once before the retries, so all attempts reuse it even if the
        // server address changes meanwhile.
        var fullPath = await GetFullPath(requestPath).ConfigureAwait(false);

        var response = await _retryPolicy.ExecuteAsync(async () => await _httpClient.GetAsync(fullPath)).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        // A JSON null body yields null here rather than an exception.
        return JsonConvert.DeserializeObject<MouseConfiguration>(
            await response.Content.ReadAsStringAsync().ConfigureAwait(false));
    }

    public async Task<bool> ChangeDpiConfiguration(string pid, DpiConfigurationChange change)
    {
        // The change methods differ only in the final path segment (dpi, anglesnaping,
        // pollingrate, zerodebounce, dpilevel) and the body type.
        var requestPath = GetRequestPath(pid, "dpi");
        var fullPath = await GetFullPath(requestPath).ConfigureAwait(false);
        var requestBody = CreateRequestContent(change);
        var response = await _retryPolicy.ExecuteAsync(async () => await _httpClient.PostAsync(fullPath, requestBody)).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        // True or false comes from the server's body; when the request itself fails the method
        // throws rather than returning false.
        return JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
    }

    public async Task<bool> ChangeAngleSnapingConfiguration(string pid, AngleSnappingConfigurationChange change)
    {
        var requestPath = GetRequestPath(pid, "anglesnaping");
        var fullPath = await GetFullPath(requestPath).ConfigureAwait(false);
        var requestBody = CreateRequestContent(change);
        var response = await _retryPolicy.ExecuteAsync(async () => await _httpClient.PostAsync(fullPath, requestBody)).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
    }

    public async Task<bool> ChangePollingRateConfiguration(string pid, PollingRateConfigurationChange change)
    {
        var requestPath = GetRequestPath(pid, "pollingrate");
        var fullPath = await GetFullPath(requestPath).ConfigureAwait(false);
        var requestBody = CreateRequestContent(change);
        var response = await _retryPolicy.ExecuteAsync(async () => await _httpClient.PostAsync(fullPath, requestBody)).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
    }

    public async Task<bool> ChangeZeroDebounceConfiguration(string pid, ZeroDebounceConfigurationChange change)
    {
        var requestPath = GetRequestPath(pid, "zerodebounce");
        var fullPath = await GetFullPath(requestPath).ConfigureAwait(false);
        var requestBody = CreateRequestContent(change);
        var response = await _retryPolicy.ExecuteAsync(async () => await _httpClient.PostAsync(fullPath, requestBody)).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
    }
    
    public async Task<bool> ChangeDpiLevelConfiguration(string pid, DpiLevelConfigurationChange selectedDpiLevel)
    {
        var requestPath = GetRequestPath(pid, "dpilevel");
        var fullPath = await GetFullPath(requestPath).ConfigureAwait(false);
        var requestBody = CreateRequestContent(selectedDpiLevel);
        var response = await _retryPolicy.ExecuteAsync(async () => await _httpClient.PostAsync(fullPath, requestBody)).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
    }

    /// <summary>
    /// For example, pid 1234 with endpoint dpi gives api/device/1234/mouseconfiguration/dpi, with
    /// the pid inserted unescaped.
    /// </summary>
    private string GetRequestPath(string pid, string endpoint = "")
    {
        return $"{BaseEndpoint}/{pid}/{ControllerEndpoint}/{endpoint}";
    }

    private async Task<string> GetFullPath(string requestPath)
    {
        var baseAddress = await _serverAddressProvider.GetServerAddress().ConfigureAwait(false);
        // Joined with one slash, so the address is expected without a trailing slash.
        return baseAddress + "/" + requestPath;
    }

    private static StringContent CreateRequestContent<T>(T request)
    {
        // Serializes with Json.NET defaults into a UTF-8 application/json body.
        return new StringContent(JsonConvert.SerializeObject(request), encoding: System.Text.Encoding.UTF8,
            "application/json");
    }
}
