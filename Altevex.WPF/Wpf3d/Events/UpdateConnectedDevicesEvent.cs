/*
 * Prism event whose payload is a list of DeviceOverview entries; the list starts null unless the
 * publisher assigns it.
 */
using System.Collections.Generic;
using Altevex.AltevexApplication.QueryDevices;
using Prism.Events;

namespace Altevex.WPF.Wpf3d.Events
{
    public class UpdateConnectedDevicesEventArgs
    {
        public List<DeviceOverview> ConnectedDevices { get; set; }
    }

    public class UpdateConnectedDevicesEvent : PubSubEvent<UpdateConnectedDevicesEventArgs>
    {
    }
}
