/*
 * Reads a device's state and firmware version from the local server, with the device pid in the
 * request path. Address resolution and retries are left to the injected IBaseLocalhostClient. Both
 * methods throw on a non-success status code and fall back to a default value when the body
 * deserializes to null.
 */
using System.Threading.Tasks;
using Altevex.Infrastructure.IPC.Services;
using Altevex.AltevexApplication.DeviceConfig;
using Altevex.SharedCore;
using Altevex.SharedCore.Entities.DeviceState;
using Newtonsoft.Json;

namespace Altevex.Infrastructure.IPC.HttpClients;

public class DeviceHttpClient : IDeviceApiClient
{
    private const string Endpoint = "api/device";
    private readonly IBaseLocalhostClient _httpClient;

    public DeviceHttpClient(IBaseLocalhostClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<HardwareDeviceState> GetDeviceState(string pid)
    {
        var endpoint = $"api/device/{pid}/state";
        var response = await _httpClient.GetAsync(endpoint);
        response.EnsureSuccessStatusCode();

        // A body of JSON null gives null here, so the caller gets an Unknown connection with a
        // zero, Unknown battery instead.
        return JsonConvert.DeserializeObject<HardwareDeviceState>(await response.Content.ReadAsStringAsync())
               ?? new HardwareDeviceState(new BatteryStatus(0, BatteryState.Unknown), ConnectionStatus.Unknown);
    }

    public async Task<FirmwareVersion> GetPhysicalDeviceFirmwareVersion(string devicePid)
    {
        var endpoint = $"api/device/{devicePid}/firmwareversion";
        var response = await _httpClient.GetAsync(endpoint);
        response.EnsureSuccessStatusCode();

        return JsonConvert.DeserializeObject<FirmwareVersion>(await response.Content.ReadAsStringAsync()) ?? FirmwareVersion.UnkownVersion;
    }
}
