using System.Collections.Generic;
using MediatR;

namespace Altevex.AltevexApplication.CoreEvents
{
    /// <summary>
    /// Published with the pids (device and dongle) of devices newly found among the connected USB
    /// devices.
    /// </summary>
    public class ConnectedDevicesDetectedNotification : INotification
    {
        public ConnectedDevicesDetectedNotification(IEnumerable<string> connectedDevices)
        {
            ConnectedDevices = connectedDevices;
        }

        public IEnumerable<string> ConnectedDevices { get; }
    }
}
