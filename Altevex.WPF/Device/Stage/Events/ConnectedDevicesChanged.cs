/*
 * Prism event whose AltevexProfile payload the stage view model uses to redraw its connected
 * devices.
 */
using Altevex.AltevexApplication.QueryDevices;
using Prism.Events;

namespace Altevex.WPF.Device.Stage.Events
{
    public class ConnectedDevicesChanged : PubSubEvent<AltevexProfile> { }
}
