/*
 * Stores, reads, updates and removes macros through the local server's HTTP API, sending and
 * receiving them as JSON. Each method resolves the server address afresh through GetFullPath
 * before its request, so a changed address is picked up on the next call. Non-success status codes
 * throw from EnsureSuccessStatusCode. A body that deserializes to null makes the read methods
 * throw, while the write methods parse the returned id or flag directly.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Abstractions;
using Altevex.SharedCore.IPC.DTO.Results;
using Newtonsoft.Json;

namespace Altevex.Infrastructure.IPC;

public class MacroStorageProvider : IMacroStorageProvider
{
    private const string BaseEndpoint = "api/macro";

    private readonly HttpClient _httpClient;
    private readonly ILocalServerAddressProvider _serverAddressProvider;

    public MacroStorageProvider(HttpClient httpClient, ILocalServerAddressProvider serverAddressProvider)
    {
        _httpClient = httpClient;
        _serverAddressProvider = serverAddressProvider;
    }

    public async Task<List<MacroDto>> GetAllMacros()
    {
        var requestString = await GetFullPath(BaseEndpoint);
        var response = await _httpClient.GetAsync(requestString).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        var dtoString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        var dto = JsonConvert.DeserializeObject<List<MacroDto>>(dtoString);
        // A JSON null body lands here. The message quotes at most the first 30 characters of the
        // body, so a 100-character body shows 30 and a 12-character one shows all 12.
        if (dto == null)
        {
            throw new InvalidOperationException("The response could not be deserialized to a 'DeviceProfileDto':" + Environment.NewLine + "'" + dtoString[..Math.Min(30, dtoString.Length)] + "'");
        }

        return dto;
    }

    public async Task<MacroDto?> GetMacroById(Guid id)
    {
        var endpointWithParemeters = $"{BaseEndpoint}/{id}";
        var requestString = await GetFullPath(endpointWithParemeters);
        var response = await _httpClient.GetAsync(requestString);
        response.EnsureSuccessStatusCode();
        var dtoString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        // Despite the nullable return type, null is never returned: a null result throws just
        // below.
        var dto = JsonConvert.DeserializeObject<MacroDto>(dtoString);
        if (dto == null)
        {
            throw new InvalidOperationException("The response could not be deserialized to a 'MacroDto':" + Environment.NewLine + "'" + dtoString[..Math.Min(30, dtoString.Length)] + "'");
        }

        return dto;
    }

    public async Task<Guid> StoreMacro(MacroDto dto)
    {
        var path = await GetFullPath(BaseEndpoint).ConfigureAwait(false);
        var requestContent = CreateRequestContent(dto);
        var response = await _httpClient.PostAsync(path, requestContent).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        // The server answers with the new id as a JSON string, and the Guid constructor throws if
        // it is null or not in a GUID format.
        var guid = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        return new Guid(guid);
    }

    public async Task<Guid> UpdateMacro(MacroDto dto)
    {
        string endpoint = $"api/macro/update";
        string path = await GetFullPath(endpoint).ConfigureAwait(false);
        var requestContent = CreateRequestContent(dto);
        var response = await _httpClient.PostAsync(path, requestContent).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        var guid = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        return new Guid(guid);
    }
    
    public async Task<bool> RemoveMacro(Guid id)
    {
        var endpoint = $"api/macro/remove";
        var path = await GetFullPath(endpoint).ConfigureAwait(false);
        // The Guid itself is the body, serialized by Json.NET as a quoted string, and the server's
        // reply is read as a JSON boolean.
        var requestContent = CreateRequestContent(id);
        var response = await _httpClient.PostAsync(path, requestContent).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
    }

    private async Task<string> GetFullPath(string requestPath)
    {
        var baseAddress = await _serverAddressProvider.GetServerAddress().ConfigureAwait(false);
        // Address and path are joined with one slash, so the address is expected without a
        // trailing slash, or the URL gets two.
        return baseAddress + "/" + requestPath;
    }

    private static StringContent CreateRequestContent<T>(T request)
    {
        return new StringContent(JsonConvert.SerializeObject(request), encoding: System.Text.Encoding.UTF8,
            "application/json");
    }
}
