/*
 * SignalR message for an encoder wheel event: the device PID, the SoftwareFunctionType it drives
 * and a double value, sent through IDeviceCallbackHubClient.SendEncoderWheelCallback.
 */
namespace Altevex.SharedCore.Abstractions.SignalR
{
    public class EncoderWheelSignalRMessage
    {
        // Parameterless constructor added to not break SignalR serialization/deserialization
        private EncoderWheelSignalRMessage() { }

        public EncoderWheelSignalRMessage(string pid, SoftwareFunctionType type, double value)
        {
            Pid = pid;
            Type = type;
            Value = value;
        }

        public string Pid { get; set; }
        public SoftwareFunctionType Type { get; set; }
        public double Value { get; set; }
    }
}
