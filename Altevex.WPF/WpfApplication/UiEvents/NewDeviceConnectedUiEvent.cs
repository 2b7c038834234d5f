using Altevex.AltevexApplication.QueryDevices;
using Prism.Events;

namespace Altevex.WPF.WpfApplication.UiEvents
{
    /// <summary>
    /// Raised when a device connects for the first time.
    /// </summary>
    public class NewDeviceConnectedUiEvent : PubSubEvent<DeviceOverview>
    {
    }
}
