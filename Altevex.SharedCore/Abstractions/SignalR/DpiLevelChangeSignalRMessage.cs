/*
 * SignalR message pairing a device PID string with a DPI level, sent through
 * IDeviceStatusCallbackHubClient.SendDpiLevelChange; the public constructor sets both properties.
 */
namespace Altevex.SharedCore.Abstractions.SignalR
{
    public class DpiLevelChangeSignalRMessage
    {
        // Parameterless constructor added to not break SignalR serialization/deserialization
        private DpiLevelChangeSignalRMessage() { }

        public DpiLevelChangeSignalRMessage(string pid, int dpiLevel)
        {
            Pid = pid;
            DpiLevel = dpiLevel;
        }

        public string Pid { get; set; }
        public int DpiLevel { get; set; }
    }
}
