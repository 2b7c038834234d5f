/*
 * Prism pub/sub event that delivers a DevicePixelCoordsToScreenPositionsEventArgs payload to its
 * subscribers.
 */
using Altevex.SharedCore;
using Prism.Events;

namespace Altevex.WPF.Wpf3d.Events
{
    public class DevicePixelCoordsToScreenPositionsEvent : PubSubEvent<DevicePixelCoordsToScreenPositionsEventArgs>
    {
    }
}
