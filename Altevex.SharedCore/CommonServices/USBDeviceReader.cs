/*
 * Lists connected USB devices and watches WMI for USB hub creation, deletion and modification
 * events, handing each change's vendor and product IDs to one registered callback. The read
 * methods run ReadUsbDevices on a worker task, and the vendor-filtered overloads flatten its
 * grouped result into one sequence. AddUsbWatcher stores the callback that WatcherEventArrived
 * reads, then starts the three watchers. Dispose stops them.
 */
using Altevex.SharedCore.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading.Tasks;

namespace Altevex.SharedCore.CommonServices
{
    public partial class USBDeviceReader : IDeviceUsbReader, IDisposable
    {
        private ManagementEventWatcher _deviceAddedWatcher;
        private ManagementEventWatcher _deviceRemovedWatcher;
        private ManagementEventWatcher _deviceModifiedWatcher;
        /// <summary>
        /// Set by AddUsbWatcher and read on every watcher event; while it is null, events are
        /// dropped.
        /// </summary>
        private Func<KeyValuePair<string, string>, UsbDeviceChangeType, Task> _onUsbDeviceChanged;

        public async Task<IReadOnlyDictionary<string, List<string>>> ReadUsbDevicesAsync()
        {
            return await Task.Run(() => ReadUsbDevices(null));
        }

        public async Task<IEnumerable<string>> ReadUsbDevicesAsync(string vid)
        {
            return await ReadUsbDevicesAsync(new List<string> { vid });
        }

        public async Task<IEnumerable<string>> ReadUsbDevicesAsync(IEnumerable<string> vids)
        {
            var deviceData = await Task.Run(() => ReadUsbDevices(vids));
            // Merges the per-key lists into one sequence; a null result gives an empty list
            // instead of null.
            return deviceData?.SelectMany(x => x.Value) ?? new List<string>();
        }

        /// <summary>
        /// The timeout is in seconds. Each call replaces the stored callback and all three watcher
        /// fields.
        /// </summary>
        public void AddUsbWatcher(Func<KeyValuePair<string, string>, UsbDeviceChangeType, Task> onUsbDeviceChanged, int timeout = 5)
        {
            _onUsbDeviceChanged = onUsbDeviceChanged;

            // watch for device changes
            _deviceAddedWatcher = new ManagementEventWatcher("SELECT * FROM __InstanceCreationEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'");
            _deviceRemovedWatcher = new ManagementEventWatcher("SELECT * FROM __InstanceDeletionEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'");
            _deviceModifiedWatcher = new ManagementEventWatcher("SELECT * FROM __InstanceModificationEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'");
            _deviceAddedWatcher.EventArrived += WatcherEventArrived;
            _deviceRemovedWatcher.EventArrived += WatcherEventArrived;
            _deviceModifiedWatcher.EventArrived += WatcherEventArrived;
            _deviceAddedWatcher.Options.Timeout = TimeSpan.FromSeconds(timeout);
            _deviceRemovedWatcher.Options.Timeout = TimeSpan.FromSeconds(timeout);
            _deviceModifiedWatcher.Options.Timeout = TimeSpan.FromSeconds(timeout);
            // Started only after the handlers and timeouts are set, so no event is raised before a
            // handler is attached.
            _deviceAddedWatcher.Start();
            _deviceRemovedWatcher.Start();
            _deviceModifiedWatcher.Start();
        }

        private void WatcherEventArrived(object sender, EventArrivedEventArgs e)
        {
            if (_onUsbDeviceChanged != null)
            {
                UsbDeviceChangeType type;
                // The event's WMI class name gives the kind of change; e.g.
                // __InstanceDeletionEvent contains "Deletion" and maps to Removed.
                switch (e.NewEvent.ClassPath.ClassName)
                {
                    case string className when className.Contains("Creation"):
                        type = UsbDeviceChangeType.Added;
                        break;
                    case string className when className.Contains("Deletion"):
                        type = UsbDeviceChangeType.Removed;
                        break;
                    case string className when className.Contains("Modification"):
                        type = UsbDeviceChangeType.Modified;
                        break;
                    default:
                        type = UsbDeviceChangeType.Undefined;
                        break;
                }

                // For a DeviceID such as "USB\VID_1234&PID_ABCD\5", this gives vid "1234" and pid
                // "abcd".
                var hidStr = GetHidStringFromWin32UsbHubObject(e.NewEvent);
                var vid = GetVidFromHidString(hidStr);
                var pid = GetPidFromHidString(hidStr);
                // The returned Task is not awaited, so this handler returns as soon as the
                // callback has started.
                _onUsbDeviceChanged(new KeyValuePair<string, string>(vid, pid), type);
            }
        }

        private string GetHidStringFromWin32UsbHubObject(ManagementBaseObject mbObj)
        {
            var targetInstance = mbObj["TargetInstance"] as ManagementBaseObject;
            return targetInstance["DeviceID"] as string;
        }

        private string GetVidFromHidString(string hidStr)
        {
            var vidStart = hidStr.IndexOf("VID_");
            // Takes the four characters after "VID_" and lowercases them; if "VID_" is absent,
            // IndexOf gives -1 and the read starts at index 3.
            return hidStr.Substring(vidStart + 4, 4).ToLowerInvariant();
        }

        private string GetPidFromHidString(string hidStr)
        {
            var pidStart = hidStr.IndexOf("PID_");
            return hidStr.Substring(pidStart + 4, 4).ToLowerInvariant();
        }

        public void Dispose()
        {
            // Null-conditional because the watchers exist only after AddUsbWatcher has run.
            _deviceAddedWatcher?.Stop();
            _deviceRemovedWatcher?.Stop();
            _deviceModifiedWatcher?.Stop();
        }
    }
}
