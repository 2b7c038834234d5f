/*
 * Maps a device Guid to its product id through the device state collections, formats it as a
 * string with PidConverter, and reads or writes light settings through the light configuration
 * change client. A read combines the client's reply with LED positions taken from the device
 * metadata. Aimo devices get metadata from LightConfigurationMetadata.FromDeviceMetadata, and
 * other devices get their LED list with the default Aimo theme. Each change method forwards one
 * change and returns the client's bool, but color changes are first checked against the device's
 * LED count and numbering. Aimo on/off is applied to each device in turn as an Off or Static
 * effect.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.Lighting.AimoLighting;
using Altevex.AltevexApplication.DeviceConfig.Lighting.Models;
using Altevex.AltevexApplication.DeviceConfig.Lighting.AimoLighting.Themes;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Altevex.SharedCore.IPC.Contracts;

namespace Altevex.AltevexApplication.DeviceConfig.Lighting;

/// <summary>
/// Reads device light state from the background service and sends light changes to it, over its
/// HTTP light configuration API (DeviceController).
/// </summary>
public class LightingConfigurator : ILightingConfigurator
{
    public LightingConfigurator(IDeviceStateCollections deviceStateCollections, ILocalDeviceConfigurationCache localConfigurationCache,
        IIPcHandler<LightEffectContract> ipcClient, LocalDataStorageOptions storageOptions,
    ILogger<LightingConfigurator> logger, IOptions<DeveloperModeConfiguration> developerModeConfiguration,
        ILightConfigurationChangeClient lightConfigurationChangeClient)
    {
        _deviceStateCollections = deviceStateCollections;
        _localConfigurationCache = localConfigurationCache;
        _storageOptions = storageOptions;
        _logger = logger;
        _developerModeConfiguration = developerModeConfiguration;
        _lightConfigurationChangeClient = lightConfigurationChangeClient;
    }

    private IDeviceStateCollections _deviceStateCollections;
    private readonly ILocalDeviceConfigurationCache _localConfigurationCache;
    private readonly LocalDataStorageOptions _storageOptions;
    private readonly ILogger<LightingConfigurator> _logger;
    private readonly IOptions<DeveloperModeConfiguration> _developerModeConfiguration;
    private readonly ILightConfigurationChangeClient _lightConfigurationChangeClient;
    private static readonly ConcurrentDictionary<int, bool> _lightConfigDllInitializations = new();
    private static readonly SemaphoreSlim _firmwareCommDllSemaphore = new(1);

    private static readonly ConcurrentDictionary<int, SemaphoreSlim> _deviceBatchConfigureSemaphore = new();
    private static readonly ConcurrentDictionary<int, SemaphoreSlim> _configurationCacheStorageSemaphore = new();

    /// <summary>
    /// Throws InvalidOperationException when no local metadata exists for the device. The product
    /// id is resolved before that check, so it can appear in the message.
    /// </summary>
    public async Task<DeviceLightInformation> GetConfiguration(Guid deviceId)
    {
        var deviceIdInt = await _deviceStateCollections.GetPidFromDeviceId(deviceId).ConfigureAwait(false);
        var metadata = _deviceStateCollections.GetDeviceMetadataByGuid(deviceId);
        if (metadata is null)
        {
            throw new InvalidOperationException(
                $"Device pid '{deviceIdInt}' has no metadata locally, unable to retrieve configuration.");
        }

        // Comparing with != true treats a null LightCapabilities like false, so such devices
        // return NoLightInformation before the client is ever queried.
        if (metadata.LightCapabilities?.LightCanBeConfigured != true)
        {
            return DeviceLightInformation.NoLightInformation;
        }

        // A failed or empty reply is treated as NoConfig rather than an error, so a missing reply
        // still yields metadata.
        DeviceLightConfiguration lightConfiguration = await _lightConfigurationChangeClient.Get(PidConverter.PidIntToString(deviceIdInt, true))
            .ConfigureAwait(false) ?? DeviceLightConfiguration.NoConfig;
        // Each LED layer becomes a Led numbered by its layer id at its X/Y position. Null display
        // data or a null layer list gives an empty list instead of throwing.
        IList<Led> leds = metadata.MainDisplayData?.LedLayers?.Select(ledLayer => new Led()
        {
            Number = ledLayer.Id,
            Position = new Point(ledLayer.PosX, ledLayer.PosY),
            ConnectorLinePoints = ledLayer.ConnectorLinePoints
        }).ToList() ?? new List<Led>();

        // Aimo devices skip the LED count check below and always get the fetched configuration,
        // even when they have no LED layers.
        if (metadata.DeviceFamily == DeviceFamily.Aimo)
        {
            var aimoConfiguration = LightConfigurationMetadata.FromDeviceMetadata(metadata, 
                
                new DefaultAimoTheme(_storageOptions.AssetsPath));
            return new DeviceLightInformation(lightConfiguration, aimoConfiguration);
        }
        
        // For other devices with no LED layers, both the configuration and the metadata become
        // empty placeholders, discarding whatever the client returned.
        return metadata.LightCapabilities?.LightCanBeConfigured != true || leds.Count == 0
            ? new DeviceLightInformation(DeviceLightConfiguration.NoConfig, LightConfigurationMetadata.NoMetadata)
            : new DeviceLightInformation(lightConfiguration,
                new LightConfigurationMetadata(leds,
                 new DefaultAimoTheme(_storageOptions.AssetsPath), metadata?.LightCapabilities));
    }

    /// <summary>
    /// Returns whether the background service took the change.
    /// </summary>
    public async Task<bool> ChangeLightEffectConfiguration(Guid deviceId, LightEffectConfigurationChange change)
    {
        var deviceIdInt = await _deviceStateCollections.GetPidFromDeviceId(deviceId).ConfigureAwait(false);
        return await _lightConfigurationChangeClient.Set(PidConverter.PidIntToString(deviceIdInt, true), change).ConfigureAwait(false);
    }

    /// <summary>
    /// Nothing is sent unless the change has exactly one entry per LED layer and the entries are
    /// numbered without gaps from zero. A failing check throws ArgumentException instead of
    /// returning false.
    /// </summary>
    public async Task<bool> ChangeLightColorConfiguration(Guid deviceId, LightColorConfigurationChange change)
    {
        var id = await _deviceStateCollections.GetPidFromDeviceId(deviceId).ConfigureAwait(false);
        var metadata = _deviceStateCollections.GetDeviceMetadataByGuid(deviceId);
        // A device lacking metadata, display data or LED layers makes this call throw rather than
        // count zero LEDs.
        var numberOfLeds = GetNumberOfLedsForDevice(deviceId);
        if (change.Leds.Count() != numberOfLeds)
        {
            throw new ArgumentException("Number of Leds doesn't match the device");
        }

        // Sorting by Number lets the entries arrive in any order; only the set of numbers matters.
        var ledsInOrder = change.Leds.ToList().OrderBy(x => x.Number);
        // With 3 LED layers, numbers {2,0,1} sort to 0,1,2 and pass. Numbers {0,1,3} or {0,0,1} do
        // not match Range(0,3) and throw.
        if (!ledsInOrder.Select(x => x.Number).SequenceEqual(Enumerable.Range(0, ledsInOrder.Count())))
        {
            throw new ArgumentException("Number of Leds are not Continuous");
        }

        return await _lightConfigurationChangeClient.Set(PidConverter.PidIntToString(id, true), change).ConfigureAwait(false);
    }

    public async Task<bool> ChangeEffectSpeedConfiguration(Guid deviceId, LightEffectSpeedConfigurationChange change)
    {
        var deviceIdInt = await _deviceStateCollections.GetPidFromDeviceId(deviceId).ConfigureAwait(false);
        return await _lightConfigurationChangeClient.Set(PidConverter.PidIntToString(deviceIdInt, true), change).ConfigureAwait(false);
    }

    public async Task<bool> ChangeLightIntensityConfiguration(Guid deviceId, IlluminationIntensity intensity)
    {
        var deviceIdInt = await _deviceStateCollections.GetPidFromDeviceId(deviceId).ConfigureAwait(false);
        return await _lightConfigurationChangeClient.Set(PidConverter.PidIntToString(deviceIdInt, true), intensity).ConfigureAwait(false);
    }

    public Task<Dictionary<int, LedColor>> GetCurrentLedColors(Guid deviceId)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Only the Off and On actions send anything; any other action returns without effect. Devices
    /// are updated one at a time, and each call's bool is ignored, so a rejected device does not
    /// stop the rest, though an exception does.
    /// </summary>
    public async Task ChangeAimoConfiguration(List<Guid> deviceIds, AimoConfiguration change)
    {
        if (change.Action == EffectAction.Off)
        {
            foreach (var deviceId in deviceIds)
            {
                await ChangeLightEffectConfiguration(deviceId, new LightEffectConfigurationChange(LightEffectType.Off))
                    .ConfigureAwait(false);
            }
        }
        else if (change.Action == EffectAction.On)
        {
            foreach (var deviceId in deviceIds)
            {
                // On is expressed as the Static effect type; no color or speed is sent with it.
                await ChangeLightEffectConfiguration(deviceId, new LightEffectConfigurationChange(LightEffectType.Static))
                    .ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Counts the LED layers in the device's main display data; ChangeLightColorConfiguration uses
    /// this as the exact number of entries a color change must carry.
    /// </summary>
    private int GetNumberOfLedsForDevice(Guid deviceId)
    {
        return _deviceStateCollections.GetDeviceMetadataByGuid(deviceId).MainDisplayData.LedLayers.Count();
    }
}
