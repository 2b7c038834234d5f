/*
 * Payload that bundles a list of integer pixel coordinates and a WPF Visual with a callback taking
 * a recalculated list of integers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Altevex.WPF.Wpf3d.Events
{
    public class DevicePixelCoordsToScreenPositionsEventArgs
    {
        public Action<List<int>> RecalculatedPositionsCallBack { get; set; }

        public List<int> DevicePixelCoordinates;
        public Visual Visual;
    }
}
