using System.Collections.Generic;
using Altevex.SharedCore.Entities.LightingConfiguration;

namespace Altevex.AltevexApplication.DeviceMetadata.Models;

/// <summary>
/// What a device's lighting can do, from its metadata.
/// </summary>
public class LightCapabilities
{
    public string ColorSpace { get; set; }
    public int? MaxBrightnessValue { get; set; }
    public List<LightEffectType> AvailableEffects { get; set; }
    public bool LightCanBeConfigured { get; set; }

    /// <summary>
    /// True for devices whose lights take no custom (per-LED) configuration.
    /// </summary>
    public bool HasNoCustomLightCapability { get; set; }
    public AimoCapabilities Aimo { get; set; }
}

/// <summary>
/// Aimo lighting capabilities of a device.
/// </summary>
public class AimoCapabilities
{
}
