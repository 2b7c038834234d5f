/*
 * Pairs the list of connected USB devices with a configuration profile.
 */
using System.Collections.Generic;

namespace Altevex.AltevexApplication.QueryDevices
{
    public class DeviceInventory
    {
        public List<UsbDevice> ConnectedDevices { get; set; }
        public ConfigurationProfile ProfileConfiguration { get; set; }
    }
}
