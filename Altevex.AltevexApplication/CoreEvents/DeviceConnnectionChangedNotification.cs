using MediatR;
using Altevex.SharedCore.Entities.DeviceState;

namespace Altevex.AltevexApplication.CoreEvents
{
    /// <summary>
    /// Published when a device (by pid string) connects or disconnects, e.g. a wireless device
    /// reaching or losing its dongle.
    /// </summary>
    public class DeviceConnnectionChangedNotification : INotification
    {
        public DeviceConnnectionChangedNotification(ConnectionStatus status, string pid)
        {
            Status = status;
            Pid = pid;
        }

        public ConnectionStatus Status { get; }
        public string Pid { get; }
    }
}
