// Stand-in for System.Management's ManagementEventWatcher (WMI works only on Windows): for __InstanceCreationEvent / __InstanceDeletionEvent of Win32_USBControllerDevice it polls the ALTEVEX_USB_DEVICES file and raises EventArrived when a device line comes or goes.
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace System.Management
{
    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent)
        {
            NewEvent = newEvent;
        }

        /// <summary>
        /// The event object: its ClassPath.ClassName is the event class, its "TargetInstance" the
        /// Win32_USBControllerDevice that came or went.
        /// </summary>
        public ManagementBaseObject NewEvent { get; }
    }

    public class EventWatcherOptions
    {
        /// <summary>
        /// How long a wait for the next event may take; the events raised through EventArrived do
        /// not depend on it.
        /// </summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.MaxValue;
    }

    public class ManagementEventWatcher
    {
        private const string CreationEvent = "__InstanceCreationEvent";
        private const string DeletionEvent = "__InstanceDeletionEvent";

        /// <summary>
        /// How often the device file is read, so a change is seen within about a second (WMI
        /// itself polls at the query's WITHIN interval).
        /// </summary>
        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(500);

        private readonly string _eventClass;
        private readonly object _lock = new object();
        private Timer _timer;
        private HashSet<string> _devices;

        /// <summary>
        /// Takes a WQL event query such as
        /// "SELECT * FROM __InstanceCreationEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBControllerDevice'".
        /// Only the event class is read: the target is taken to be Win32_USBControllerDevice, the
        /// one class the program watches (DeviceUsbReader).
        /// </summary>
        public ManagementEventWatcher(string query)
        {
            _eventClass = UsbDeviceList.ClassOf(query);
        }

        public event EventArrivedEventHandler EventArrived;

        public EventWatcherOptions Options { get; } = new EventWatcherOptions();

        /// <summary>
        /// Starts watching from the devices listed now; a second Start does nothing.
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    return;
                }

                _devices = UsbDeviceList.Read() ?? new HashSet<string>();
                _timer = new Timer(_ => Poll(), null, PollInterval, PollInterval);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        private void Poll()
        {
            List<string> changed;
            lock (_lock)
            {
                if (_timer == null)
                {
                    return;
                }

                var now = UsbDeviceList.Read();
                if (now == null)
                {
                    return;
                }

                changed = string.Equals(_eventClass, CreationEvent, StringComparison.OrdinalIgnoreCase)
                    ? now.Except(_devices).ToList()
                    : string.Equals(_eventClass, DeletionEvent, StringComparison.OrdinalIgnoreCase)
                    ? _devices.Except(now).ToList()
                    : new List<string>();
                _devices = now;
            }

            foreach (var device in changed)
            {
                var newEvent = new ManagementBaseObject(_eventClass, new Dictionary<string, object>
                {
                    ["TargetInstance"] = UsbDeviceList.ControllerDevice(device),
                });
                EventArrived?.Invoke(this, new EventArrivedEventArgs(newEvent));
            }
        }
    }
}
