using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Altevex.SharedCore.CommonServices
{
    public partial class DeviceUsbReader
    {
        /// <summary>
        /// Lists the PIDs of the plugged-in USB devices per vendor id, read from the same WMI class
        /// the watchers observe (Win32_USBControllerDevice). A null vids reads every vendor.
        /// Ids are the four characters after "VID_" and "PID_" in the Dependent device path,
        /// lowercased, so "USB\VID_1E7D&amp;PID_3A3B\..." gives "1e7d" -> ["3a3b"]. A device that
        /// shows up more than once (one entry per interface) is listed once.
        /// </summary>
        private Dictionary<string, List<string>> ReadUsbDevices(IEnumerable<string> vids)
        {
            var vidFilter = vids?.Select(x => x.ToLowerInvariant()).ToList();
            var devices = new Dictionary<string, List<string>>();

            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_USBControllerDevice"))
            using (var collection = searcher.Get())
            {
                foreach (var usbControllerDevice in collection)
                {
                    var hidStr = usbControllerDevice["Dependent"] as string;

                    // Entries without both markers (hubs, root controllers) carry no ids to read.
                    if (hidStr == null || !hidStr.Contains("VID_") || !hidStr.Contains("PID_"))
                    {
                        continue;
                    }

                    var vid = GetVidFromHidString(hidStr);
                    var pid = GetPidFromHidString(hidStr);

                    if (vidFilter != null && !vidFilter.Contains(vid))
                    {
                        continue;
                    }

                    if (!devices.TryGetValue(vid, out var pids))
                    {
                        pids = new List<string>();
                        devices.Add(vid, pids);
                    }

                    if (!pids.Contains(pid))
                    {
                        pids.Add(pid);
                    }
                }
            }

            return devices;
        }
    }
}
