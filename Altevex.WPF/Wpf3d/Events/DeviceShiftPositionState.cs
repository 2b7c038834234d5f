/*
 * Three horizontal shift positions for a device: left, right and far right.
 */
namespace Altevex.WPF.Wpf3d.Events
{
    public enum DeviceShiftPositionState
    {
        Left,
        Right,
        FarRight
    }
}
