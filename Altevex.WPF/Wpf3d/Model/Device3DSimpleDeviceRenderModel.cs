/*
 * Render data for a simple device image: three layer strings plus LED and button overlay lists
 * that start empty and can only be filled. Size and base path are inherited.
 */
using System.Collections.Generic;

namespace Altevex.WPF.Wpf3d.Model
{
    public class Device3DSimpleDeviceRenderModel : Device3DRenderModelBase
    {
        public string BaseLayer { get; set; }
        public string MonochromeLayer { get; set; }
        public string KeyAssignmentOutline { get; set; }
        public List<Device3DLEDLayer> LEDLayers { get; } = new List<Device3DLEDLayer>();
        public List<Device3DButtonLayer> ButtonLayers { get; } = new List<Device3DButtonLayer>();
    }
}
