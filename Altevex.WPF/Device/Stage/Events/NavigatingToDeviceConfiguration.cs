/*
 * Prism event without payload, published just before the stage flies into a device's configuration
 * view.
 */
using Prism.Events;

namespace Altevex.WPF.Device.Stage.Events
{
    public class NavigatingToDeviceConfiguration :PubSubEvent{}
}
