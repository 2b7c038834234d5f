/*
 * SignalR message carrying a device PID string and its new ConnectionStatus (Disconnected,
 * Connected or Unknown); the public constructor sets both, and the public setters let the values
 * be filled in after construction.
 */
using Altevex.SharedCore.Entities.DeviceState;

namespace Altevex.SharedCore.Abstractions.SignalR
{
    public class ConnectionStatusChangeSignalRMessage
    {
        // Parameterless constructor added to not break SignalR serialization/deserialization
        private ConnectionStatusChangeSignalRMessage() { }

        public ConnectionStatusChangeSignalRMessage(string pid, ConnectionStatus status)
        {
            Pid = pid;
            Status = status;
        }

        public string Pid { get; set; }
        public ConnectionStatus Status { get; set; }
    }
}
