/*
 * Render data for a headset image: three layer strings, LED and button overlay lists that start
 * empty, and sprite-sheet data for a rotation animation. Size and base path are inherited.
 */
using System.Collections.Generic;
using Altevex.AltevexApplication.DeviceMetadata.Models;

namespace Altevex.WPF.Wpf3d.Model
{
    public class Device3DHeadsetDeviceRenderModel : Device3DRenderModelBase
    {
        public string OnWheelLayer { get; set; }
        public string BaseLayer { get; set; }
        public string WireframeLayer { get; set; }
        public List<Device3DLEDLayer> LEDLayers { get; } = new List<Device3DLEDLayer>();
        public List<Device3DButtonLayer> ButtonLayers { get; } = new List<Device3DButtonLayer>();

        public SpriteSheetData RotateAnimation { get; set; }
    }
}
