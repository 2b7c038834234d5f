using Altevex.AltevexApplication.QueryDevices;
using Prism.Events;

namespace Altevex.WPF.WpfApplication.UiEvents
{
    /// <summary>
    /// Raised when a device was added to the connected devices.
    /// </summary>
    public class ConnectedDeviceAddedUiEvent : PubSubEvent<DeviceOverview>
    {
    }
}
