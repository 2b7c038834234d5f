using System.Collections.Generic;
using Altevex.AltevexApplication.DeviceMetadata.Models.DeviceDisplay;

namespace Altevex.AltevexApplication.DeviceMetadata.Models;

/// <summary>
/// One view of a device (e.g. "Main"): its image layer names, size, button and LED layers and the
/// optional sprite sheet.
/// </summary>
public class DisplayData
{
    public string Identifier { get; set; }
    public string BaseLayer { get; set; }
    public string OnWheelLayer { get; set; }
    public string KeyAssignmentLayer { get; set; }
    public string UnlitDeviceLayer { get; set; }
    public string WireframeLayer { get; set; }
    public int Height { get; set; }
    public int Width { get; set; }

    /// <summary>
    /// Vertical position of the view when the device is selected on the stage; 0 when not set.
    /// </summary>
    public float YPositionSelected { get; set; }
    public IEnumerable<IDeviceDisplayLayer> ButtonLayers { get; set; } = new List<IDeviceDisplayLayer>();
    public IEnumerable<IDeviceDisplayLayer> LedLayers { get; set; } = new List<IDeviceDisplayLayer>();
    public SpriteSheetData SpriteSheet { get; set; }
}
