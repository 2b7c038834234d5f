/*
 * Prism event whose payload adds a DeviceShiftPositionState to the plain pixel-coordinate request;
 * the coordinates, visual and state are public fields, and the callback taking a recalculated
 * integer list is a property.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Altevex.WPF.Wpf3d.Events
{
    public class SelectedDevicePixelCoordsToScreenPositionsEventArgs
    {
        public List<int> DevicePixelCoordinates;
        public Visual Visual;
        public DeviceShiftPositionState PositionState;
        public Action<List<int>> RecalculatedPositionsCallBack { get; set; }
    }

    public class SelectedDevicePixelCoordsToScreenPositionEvent : Prism.Events.PubSubEvent<SelectedDevicePixelCoordsToScreenPositionsEventArgs>
    {
    }
}
