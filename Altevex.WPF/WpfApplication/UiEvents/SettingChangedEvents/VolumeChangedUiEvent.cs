using Altevex.SharedCore.Abstractions;
using Prism.Events;

namespace Altevex.WPF.WpfApplication.UiEvents.SettingChangedEvents
{
    /// <summary>
    /// Raised with the new volume, the mute state and where the change came from.
    /// </summary>
    public class VolumeChangedUiEvent : PubSubEvent<(double Volume, bool Mute, VolumeChangeSource Source)>
    {
    }
}
