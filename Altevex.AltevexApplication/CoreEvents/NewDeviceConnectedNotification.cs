using MediatR;
using Altevex.AltevexApplication.QueryDevices;

namespace Altevex.AltevexApplication.CoreEvents
{
    /// <summary>
    /// Published when a device not seen before is connected, carrying that device.
    /// </summary>
    public class NewDeviceConnectedNotification : INotification
    {
        public NewDeviceConnectedNotification(DeviceOverview payload)
        {
            Payload = payload;
        }

        public DeviceOverview Payload { get; }
    }
}
