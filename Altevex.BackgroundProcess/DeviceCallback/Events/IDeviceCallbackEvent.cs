/*
 * Pairs the PID of the device that raised a callback with the kind of action it reported.
 */
namespace Altevex.BackgroundProcess.DeviceCallback.Events
{
    internal interface IDeviceCallbackEvent
    {
        string DevicePid { get; }
        CallbackActionType ActionType { get; }
    }
}
