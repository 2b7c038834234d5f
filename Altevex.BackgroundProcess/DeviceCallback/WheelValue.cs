/*
 * WheelUp is 0x00, so a default-initialized WheelValue reads as WheelUp.
 */
namespace Altevex.BackgroundProcess.DeviceCallback
{
    public enum WheelValue
    {
        WheelUp = 0x00,
        WheelDown = 0x01
    }
}
