using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// Read all supported PIDs by their VID
    /// </summary>
    public interface IDeviceUsbReader
    {
        /// <summary>
        /// Read all supported PIDs by their VID
        /// </summary>
        /// <param name="vid"></param>
        /// <returns>List of device PIDs</returns>
        Task<IEnumerable<string>> ReadUsbDevicesAsync(string vid);

        /// <summary>
        /// Read all supported PIDs by their VIDs
        /// </summary>
        /// <param name="vids"></param>
        /// <returns>List of device VIDs and PIDs</returns>
        Task<IEnumerable<string>> ReadUsbDevicesAsync(IEnumerable<string> vids);

        /// <summary>
        /// Watch for changes on UsbDevices
        /// </summary>
        /// <param name="onUsbDeviceChanged"></param>
        void AddUsbWatcher(Func<(string vendorId, string productId), UsbDeviceChangeType, Task> onUsbDeviceChanged, int timeout = 5);
    }
}
