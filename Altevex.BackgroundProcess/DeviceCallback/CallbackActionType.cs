/*
 * Lists the kinds of action a device callback can report; Unknown comes first, so it is value 0
 * and the default.
 */
namespace Altevex.BackgroundProcess.DeviceCallback
{
    public enum CallbackActionType
    {
        Unknown,
        ConnectionStatus,
        BatteryStatus,
        ButtonPress,
        ProfileChange,
        EncoderWheel,
        VolumeWheel,
        MicMute,
        DpiChange,
    }
}
