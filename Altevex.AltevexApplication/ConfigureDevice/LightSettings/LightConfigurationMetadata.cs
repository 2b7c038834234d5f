using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.AltevexApplication.DeviceMetadata.Models.DeviceDisplay;
using Altevex.AltevexApplication.Models;
using Altevex.AltevexApplication.Models.IllumintaionModels;

namespace Altevex.AltevexApplication.ConfigureDevice.LightSettings;

/// <summary>
/// Contains device-specific light layout and configuration information for a <see cref="Contracts.DeviceConfiguredEvent"/>
/// </summary>
public class LightConfigurationMetadata
{
    public LightConfigurationMetadata(IEnumerable<Led> deviceLeds,
        AimoSceneModel aimoTheme, bool configurable)
    {
        Leds = deviceLeds.ToList().AsReadOnly();
        AimoTheme = aimoTheme;
        Configurable = configurable;
    }

    /// <summary>
    /// True if this device has configurable lights, false otherwise
    /// </summary>
    public bool Configurable { get; set; }
    /// <summary>
    /// The current Aimo theme that's applied to this device, or null if no aimo theme is assigned
    /// </summary>
    public AimoSceneModel AimoTheme { get; set; }
    /// <summary>
    /// Light layer positioning metadata on this device
    /// </summary>
    public IReadOnlyCollection<Led> Leds { get; }
    /// <summary>
    /// A list of RGB color values, obfuscated to 0xFFRRGGBB, which represent the preset colors available for this device in static color mode
    /// </summary>
    public List<uint> AvailableColorPresets { get; set; }

    /// <summary>
    /// Builds LED layout from the device's main display layers; an empty layer list gives no LEDs.
    /// </summary>
    public static LightConfigurationMetadata FromDeviceMetadata(StaticDeviceInformation deviceMetadata, AimoSceneModel aimoTheme)
    {
        // Each layer becomes one LED, keeping its id, position and connector line points.
        var leds = deviceMetadata.MainDisplayData.LedLayers.Select(ledLayer => new Led
        {
            Number = ledLayer.Id,
            Position = new Point(ledLayer.PosX, ledLayer.PosY),
            ConnectorLinePoints = ledLayer.ConnectorLinePoints
        })?.ToList() ?? [];

        var metadata = new LightConfigurationMetadata(leds, aimoTheme,
            deviceMetadata.LightCapabilities.LightCanBeConfigured);

        return metadata;
    }

    /// <summary>
    /// Shared empty instance for devices without light metadata; theme is null and lights are not
    /// configurable.
    /// </summary>
    public static LightConfigurationMetadata NoMetadata = new(new List<Led>(),
        null, false);
}
