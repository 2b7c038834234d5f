/*
 * Carries a decoded input event for a device. The pid is a four-digit hex string, and the wheel
 * and mute values are null unless the event kind sets them.
 */
namespace Altevex.BackgroundProcess.DeviceCallback.Events
{
    public class DeviceCallbackEvent : IDeviceCallbackEvent
    {
        public DeviceCallbackEvent(string devicePid, CallbackActionType actionType, WheelValue? encoderWheelValue, WheelValue? volumeWheelValue, MuteValue? micMuteValue)
        {
            DevicePid = devicePid;
            ActionType = actionType;
            EncoderWheelValue = encoderWheelValue;
            VolumeWheelValue = volumeWheelValue;
            MicMuteValue = micMuteValue;
        }

        public int ButtonNr => 0;

        public string DevicePid { get; }

        public CallbackActionType ActionType { get; }

        public WheelValue? EncoderWheelValue { get; }

        public WheelValue? VolumeWheelValue { get; }

        public MuteValue? MicMuteValue { get; }
    }
}
