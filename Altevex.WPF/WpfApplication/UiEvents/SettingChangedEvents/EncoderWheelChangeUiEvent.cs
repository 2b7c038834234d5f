using System;
using Altevex.SharedCore.Abstractions;
using Prism.Events;

namespace Altevex.WPF.WpfApplication.UiEvents.SettingChangedEvents
{
    /// <summary>
    /// Raised when a device's encoder wheel changed the value of the function it is bound to.
    /// </summary>
    public class EncoderWheelChangeUiEvent : PubSubEvent<(Guid DeviceId, SoftwareFunctionType Function, double Value)>
    {
    }
}
