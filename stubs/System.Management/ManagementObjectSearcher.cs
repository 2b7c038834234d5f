// Stand-in for System.Management's ManagementObjectSearcher and ManagementObjectCollection (WMI works only on Windows): a query of Win32_USBControllerDevice lists the devices of the ALTEVEX_USB_DEVICES file; other classes have no instances here.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            var instances = string.Equals(UsbDeviceList.ClassOf(_query), UsbDeviceList.ControllerDeviceClass, StringComparison.OrdinalIgnoreCase)
                ? (UsbDeviceList.Read() ?? new HashSet<string>()).Select(UsbDeviceList.ControllerDevice).ToList()
                : new List<ManagementBaseObject>();
            return new ManagementObjectCollection(instances);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// In System.Management the collection is only a non-generic ICollection. This stub is a
    /// generic IEnumerable&lt;ManagementBaseObject&gt;, so LINQ works on it without Cast.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable<ManagementBaseObject>, IDisposable
    {
        private readonly List<ManagementBaseObject> _instances;

        internal ManagementObjectCollection(List<ManagementBaseObject> instances)
        {
            _instances = instances;
        }

        public IEnumerator<ManagementBaseObject> GetEnumerator()
        {
            return _instances.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }
    }
}
