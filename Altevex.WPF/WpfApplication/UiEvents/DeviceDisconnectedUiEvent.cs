using System;
using Prism.Events;

namespace Altevex.WPF.WpfApplication.UiEvents
{
    /// <summary>
    /// Raised with the device id when a known device disconnects.
    /// </summary>
    public class DeviceDisconnectedUiEvent : PubSubEvent<Guid>
    {
    }
}
