/*
 * Tells the local server to enable or disable firmware communication for a device pid by posting a
 * JSON state change to api/device/activate. Set tries once and refreshes the cached server address
 * if that attempt is cancelled or times out. It then tries once more and reports the outcome as a
 * bool.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.FirmwareUpdate;
using Altevex.SharedCore.IPC.DTO.Commands;

namespace Altevex.Infrastructure.IPC;

public class UsbDeviceHandlingActiveStateClient : IUsbDeviceHandlingActiveStateClient
{
    private readonly HttpClient _httpClient;
    private readonly ILogger<UsbDeviceHandlingActiveStateClient> _logger;
    private readonly ILocalServerAddressProvider _localServerAddressProvider;
    public const string EndpointPath = "api/device";

    public UsbDeviceHandlingActiveStateClient(HttpClient httpClient,
        ILogger<UsbDeviceHandlingActiveStateClient> logger, ILocalServerAddressProvider localServerAddressProvider)
    {
        _httpClient = httpClient;
        _logger = logger;
        _localServerAddressProvider = localServerAddressProvider;
    }

    public async Task<bool> Set(string pid, bool activeState)
    {
        var fullEndpointPath = await ConstructFullEndpointPath().ConfigureAwait(false);
        var body = new FirmwareCommunicationEnabledStateChangeDto(pid, activeState);
        var request = CreateRequestContent(body);

        try
        {
            var response = await _httpClient.PostAsync(fullEndpointPath, request).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return true;
        }
        catch (TaskCanceledException ex)
        {
            // Only TaskCanceledException, such as an HttpClient timeout, leads to the refresh and
            // second attempt. Any other error in the first attempt, including a non-success
            // status, propagates to the caller.
            _logger.LogWarning(ex, "Set config request failed, invalidating server address cache");
            await _localServerAddressProvider.RefreshServerAddress();
        }

        // The path is rebuilt because the refresh may have changed the address; the same request
        // content is sent again.
        fullEndpointPath = await ConstructFullEndpointPath();
        try
        {
            var response = await _httpClient.PostAsync(fullEndpointPath, request).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return true;
        }
        catch (Exception ex)
        {
            // The second attempt swallows every exception and reports false instead of throwing.
            _logger.LogError(ex, "Unable to change active state");
            return false;
        }
    }

    private async Task<string> ConstructFullEndpointPath()
    {
        var address = await _localServerAddressProvider.GetServerAddress().ConfigureAwait(false);
        // With EndpointPath this gives the server address followed by /api/device/activate.
        return $"{address}/{EndpointPath}/activate";
    }

    private static StringContent CreateRequestContent<T>(T request)
    {
        return new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(request),
            encoding: System.Text.Encoding.UTF8,
            "application/json");
    }
}
