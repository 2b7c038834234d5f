/*
 * Carries a decoded device status change: the pid string and action type, plus a connection
 * status, active profile or DPI level. Each of the last three is null unless that kind of status
 * set it.
 */
namespace Altevex.BackgroundProcess.DeviceCallback.Events
{
    public class DeviceStatusChangedEvent : IDeviceCallbackEvent
    {
        public DeviceStatusChangedEvent(string devicePid, CallbackActionType actionType, ConnectionValue? connectionStatusValue, int? activeProfile, int? dpiLevel)
        {
            ActionType = actionType;
            ConnectionStatus = connectionStatusValue;
            DevicePid = devicePid;
            ActiveProfile = activeProfile;
            DpiLevel = dpiLevel;
        }


        public string DevicePid { get; }
        public CallbackActionType ActionType { get; }

        public ConnectionValue? ConnectionStatus { get; }

        public int? ActiveProfile { get; }

        public int? DpiLevel { get; }
    }
}
