/*
 * Render data for a keyboard image: three layer strings and an LED overlay list that starts empty.
 * Size and base path are inherited.
 */
using System.Collections.Generic;

namespace Altevex.WPF.Wpf3d.Model
{
    public class Device3DKeyboardDeviceRenderModel : Device3DRenderModelBase
    {
        public string BackgroundLayer { get; set; }
        public string BackgroundLayerLightKeyCaps { get; set; }
        public string KeyboardOverlayLayer { get; set; }
        public List<Device3DLEDLayer> LEDLayers { get; } = new List<Device3DLEDLayer>();
    }
}
