using MediatR;
using Altevex.AltevexApplication.QueryDevices;

namespace Altevex.AltevexApplication.CoreEvents
{
    /// <summary>
    /// Published when a USB device is plugged in or removed, carrying the device it concerns.
    /// </summary>
    public class ConnectedDeviceAddedNotification : INotification
    {
        public ConnectedDeviceAddedNotification(DeviceOverview device)
        {
            Device = device;
        }

        public DeviceOverview Device { get; }
    }
}
