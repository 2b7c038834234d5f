/*
 * Prism event whose payload holds only a callback that accepts a DeviceShiftPositionState value.
 */
using System;

namespace Altevex.WPF.Wpf3d.Events
{
    public class DeviceShiftLeftRightEventArgs
    {
        public Action<DeviceShiftPositionState> ShiftLeftRight { get; set; }
    }

    public class DeviceShiftLeftRightEvent : Prism.Events.PubSubEvent<DeviceShiftLeftRightEventArgs>
    {
    }
}
