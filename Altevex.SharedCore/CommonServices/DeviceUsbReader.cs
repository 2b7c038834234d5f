/*
 * Lists allowed USB devices for given vendor ids, and watches WMI for USB devices being attached
 * or removed. Each change to an allowed device is passed to one registered async callback. The
 * list methods cache the product-id allowlist on first use, and the event handler filters against
 * that same cache, so a list call needs to finish before events arrive. Events are keyed by
 * product id, and a repeat of the same change type within 500 ms is dropped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.SharedCore.Abstractions;

namespace Altevex.SharedCore.CommonServices
{
    public partial class DeviceUsbReader : IDeviceUsbReader, IDisposable
    {
        private const int CacheTtlMs = 500;

        /// <summary>
        /// Holds the last reported change type and time per lowercase product id; it is read and
        /// written only inside the lock on _dictionaryLock.
        /// </summary>
        private ConcurrentDictionary<string, (UsbDeviceChangeType Type, DateTimeOffset EventTimestamp)> _connectionEventDictionary = new ConcurrentDictionary<string, (UsbDeviceChangeType Type, DateTimeOffset EventTimestamp)>();
        private ManagementEventWatcher _deviceAddedWatcher;
        private ManagementEventWatcher _deviceRemovedWatcher;
        private object _dictionaryLock;
        private readonly IAllowedUsbDevicesProvider _allowlistProvider;
        private IEnumerable<string>? _allowlist;
        private Func<(string vid, string pid), UsbDeviceChangeType, Task>? _onUsbDeviceChanged;

        public DeviceUsbReader(IAllowedUsbDevicesProvider allowlistProvider)
        {
            _dictionaryLock = new object();

            _allowlistProvider = allowlistProvider;
        }

        public async Task<IEnumerable<string>> ReadUsbDevicesAsync(string vid)
        {
            var usbDevices = await ReadUsbDevicesAsync(new List<string> { vid });

            if (_allowlist == null)
            {
                _allowlist = await _allowlistProvider.GetPidAllowList();
            }

            return usbDevices.Intersect(_allowlist);
        }

        public async Task<IEnumerable<string>> ReadUsbDevicesAsync(IEnumerable<string> vids)
        {
            // The synchronous read runs on the thread pool. A null result becomes an empty list,
            // and the values of each entry are flattened into one sequence of ids.
            var safeDevices = await Task.Run(() => ReadUsbDevices(vids));

            var usbDevices = safeDevices?.SelectMany(x => x.Value) ?? new List<string>();

            if (_allowlist == null)
            {
                _allowlist = await _allowlistProvider.GetPidAllowList();
            }

            // Intersect yields distinct ids in first-seen order and runs lazily, so filtering
            // happens when the caller enumerates the result.
            return usbDevices.Intersect(_allowlist);
        }

        /// <summary>
        /// Replaces any earlier callback and starts two watchers that poll every two seconds for
        /// created and deleted Win32_USBControllerDevice instances. Both watchers feed
        /// WatcherEventArrived, and timeout is in seconds.
        /// </summary>
        public void AddUsbWatcher(Func<(string vendorId, string productId), UsbDeviceChangeType, Task> onUsbDeviceChanged , int timeout = 5)
        {
            _onUsbDeviceChanged = onUsbDeviceChanged;
            // monitor addition/ removal of usb devices
            _deviceAddedWatcher = new ManagementEventWatcher(
                "SELECT * FROM __InstanceCreationEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBControllerDevice'");
            _deviceRemovedWatcher = new ManagementEventWatcher(
                "SELECT * FROM __InstanceDeletionEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBControllerDevice'");

            _deviceAddedWatcher.EventArrived += new EventArrivedEventHandler(WatcherEventArrived);
            _deviceRemovedWatcher.EventArrived += new EventArrivedEventHandler(WatcherEventArrived);

            _deviceAddedWatcher.Options.Timeout = TimeSpan.FromSeconds(timeout);
            _deviceRemovedWatcher.Options.Timeout = TimeSpan.FromSeconds(timeout);

            _deviceAddedWatcher.Start();
            _deviceRemovedWatcher.Start();
        }

        private void WatcherEventArrived(object sender, EventArrivedEventArgs e)
        {
            if (_onUsbDeviceChanged != null)
            {
                // The event class name picks the type: for example, __InstanceCreationEvent gives
                // Added and __InstanceDeletionEvent gives Removed.
                var type = e.NewEvent.ClassPath.ClassName?.Contains("Creation") == true
                    ? UsbDeviceChangeType.Added
                    : e.NewEvent.ClassPath.ClassName?.Contains("Deletion") == true
                    ? UsbDeviceChangeType.Removed
                    : e.NewEvent.ClassPath.ClassName?.Contains("Modification") == true
                    ? UsbDeviceChangeType.Modified
                    : UsbDeviceChangeType.Undefined;

                var hidStr = GetHidStringFromWin32UsbHubObject(e.NewEvent);
                var vid = GetVidFromHidString(hidStr);
                var pid = GetPidFromHidString(hidStr);

                // The pid is lowercased and compared case-sensitively, so only lowercase allowlist
                // entries can match; events for other devices are ignored.
                if (!_allowlist.Contains(pid))
                {
                    return;
                }

                lock (_dictionaryLock)
                {
                    // Example: a removal at 0 ms is reported and stored, a second removal at 300
                    // ms is dropped, and one at 600 ms is reported, since 600 exceeds 500.
                    if (_connectionEventDictionary.TryGetValue(pid, out var deviceEvent))
                    {
                        // We handle repeated events fired when unplugging a device.
                        if (deviceEvent.Type == type)
                        {
                            // Within the TTL, the event is dropped without updating the stored time.
                            if ((DateTimeOffset.UtcNow - deviceEvent.EventTimestamp).TotalMilliseconds <= CacheTtlMs)
                            {
                                return;
                            }
                        }

                        // A change of type, such as added after removed, is always reported, and
                        // so is a repeat past the TTL.
                        _connectionEventDictionary[pid] = (type, DateTimeOffset.UtcNow);

                        // The callback is started without being awaited. It runs inside the lock
                        // until its first await, and its task is discarded.
                        _ = _onUsbDeviceChanged((vid, pid), type);

                        return;
                    }

                    _connectionEventDictionary[pid] = (type, DateTimeOffset.UtcNow);

                    _ = _onUsbDeviceChanged((vid, pid), type);

                    return;
                }
            }
        }

        private string GetHidStringFromWin32UsbHubObject(ManagementBaseObject mbObj)
        {
            // For now consider that only applicable on Win32 platform.
            var usbHubDriverObject = (mbObj["TargetInstance"] as ManagementBaseObject);

            // Dependent references the USB device and carries the VID_ and PID_ segments parsed
            // below.
            var devId = usbHubDriverObject["Dependent"] as string;

            return devId;
        }

        private string GetVidFromHidString(string hidStr)
        {
            // Takes the four characters after the first VID_ and lowercases them; for example,
            // ...VID_ABCD&PID_1234... gives abcd.
            var vidIdx = hidStr.IndexOf("VID_");
            var vid = hidStr.Substring(vidIdx + 4, 4).ToLowerInvariant();
            return vid;
        }

        private string GetPidFromHidString(string hidStr)
        {
            // Follows the same rule for PID_, so the example above gives 1234.
            var pidIdx = hidStr.IndexOf("PID_");
            var pid = hidStr.Substring(pidIdx + 4, 4).ToLowerInvariant();
            return pid;
        }

        public void Dispose()
        {
            // Stops both watchers if AddUsbWatcher has run.
            _deviceAddedWatcher?.Stop();
            _deviceRemovedWatcher?.Stop();
        }
    }
}
