using System;

namespace Altevex.WPF.Wpf3d.Events
{
    /// <summary>
    /// Requests an animated left or right shift of the device.
    /// </summary>
    public class SetDeviceShiftLeftRightEventArgs
    {
        /// <summary>
        /// The shift position to which the device should be animated.
        /// </summary>
        public DeviceShiftPositionState ShiftPosition { get; set; }
        /// <summary>
        /// Gets called after the animation is finished.
        /// </summary>
        public Action ShiftAnimationFinishedCallBack { get; set; }
    }

    public class SetDeviceShiftLeftRightEvent : Prism.Events.PubSubEvent<SetDeviceShiftLeftRightEventArgs>
    {
    }
}
