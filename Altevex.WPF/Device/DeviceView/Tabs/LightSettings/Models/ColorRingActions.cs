/*
 * Holds the callbacks invoked while the colour ring is dragged and when it is dropped.
 */
using System;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Models
{
    public class ColorRingActions
    {
        public Action ColorRingDragging { get; set; }
        public Action ColorRingDropped { get; set; }
    }
}
