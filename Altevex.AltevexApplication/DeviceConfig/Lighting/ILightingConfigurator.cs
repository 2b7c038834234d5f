/*
 * Reads and changes a device's lighting by Guid. Effect speed, color, effect and intensity changes
 * each return a bool outcome.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Altevex.AltevexApplication.DeviceConfig.Lighting.AimoLighting;
using Altevex.AltevexApplication.DeviceConfig.Lighting.Models;
using Altevex.SharedCore.Entities.LightingConfiguration;

namespace Altevex.AltevexApplication.DeviceConfig.Lighting;

public interface ILightingConfigurator
{
    Task<DeviceLightInformation> GetConfiguration(Guid deviceId);
    Task<bool> ChangeEffectSpeedConfiguration(Guid deviceId, LightEffectSpeedConfigurationChange change);
    Task<bool> ChangeLightColorConfiguration(Guid deviceId, LightColorConfigurationChange change);
    Task<bool> ChangeLightEffectConfiguration(Guid deviceId, LightEffectConfigurationChange change);
    Task<bool> ChangeLightIntensityConfiguration(Guid deviceId, IlluminationIntensity intensity);

    /// <summary>
    /// Applies one AimoConfiguration to a list of devices in a single call, with no success flag
    /// returned.
    /// </summary>
    Task ChangeAimoConfiguration(List<Guid> deviceIds, AimoConfiguration change);
    /// <summary>
    /// Returns the device's current LED colors as LedColor values keyed by int.
    /// </summary>
    Task<Dictionary<int, LedColor>> GetCurrentLedColors(Guid deviceId); 
}
