using System.Collections.Generic;
using Altevex.SharedCore.Entities.LightingConfiguration;

namespace Altevex.SharedCore.Entities.Serialization;

/// <summary>
/// Light block of the device metadata.
/// </summary>
public class LightCapabilitiesDto
{
    public bool LightCanBeConfigured { get; set; }

    public string ColorSpace { get; set; }

    /// <summary>
    /// Brightness maximum of the device; readers fall back to 255 when it is missing.
    /// </summary>
    public int? MaxBrightnessValue { get; set; }

    /// <summary>
    /// Effects the firmware offers.
    /// </summary>
    public List<LightEffectType> FirmwareEffects { get; set; }

    public AimoCapabilitiesDto Aimo { get; set; }
}
