// Stand-in for WMI's view of the plugged-in USB devices (System.Management works only on Windows): the devices are the lines of the text file named by ALTEVEX_USB_DEVICES.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    /// <summary>
    /// The plugged-in USB devices, one device instance id per line of the file whose path is in
    /// the environment variable ALTEVEX_USB_DEVICES, e.g. "USB\VID_1E7D&amp;PID_3A56\6&amp;1A2B3C4D&amp;0&amp;1".
    /// Blank lines and lines starting with '#' are skipped. No variable or no file means no
    /// devices. A program or test that changes the file should write a new file and rename it over
    /// the old one, so a reader never sees it half written. Each device is a Win32_USBControllerDevice whose Dependent is the WMI path of the
    /// device's Win32_PnPEntity, as Windows gives it.
    /// </summary>
    internal static class UsbDeviceList
    {
        internal const string PathVariable = "ALTEVEX_USB_DEVICES";
        internal const string ControllerDeviceClass = "Win32_USBControllerDevice";

        /// <summary>
        /// The device instance ids listed now, each once; null when the file exists but cannot be
        /// read at the moment.
        /// </summary>
        internal static HashSet<string> Read()
        {
            var path = Environment.GetEnvironmentVariable(PathVariable);
            if (string.IsNullOrEmpty(path))
            {
                return new HashSet<string>();
            }

            try
            {
                return new HashSet<string>(File.ReadAllLines(path)
                    .Select(line => line.Trim())
                    .Where(line => line.Length > 0 && !line.StartsWith("#")));
            }
            catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
            {
                return new HashSet<string>();
            }
            catch (IOException)
            {
                // The file cannot be read right now; the caller keeps what it knew.
                return null;
            }
        }

        /// <summary>
        /// A Win32_USBControllerDevice for the device with the one property the program reads: Dependent is
        /// \\HOST\root\cimv2:Win32_PnPEntity.DeviceID="USB\\VID_1E7D&amp;PID_3A56\\..." (backslashes
        /// doubled inside the quotes, as in a WMI path).
        /// </summary>
        internal static ManagementBaseObject ControllerDevice(string deviceId)
        {
            var dependent = $"\\\\{Environment.MachineName}\\root\\cimv2:Win32_PnPEntity.DeviceID=\"{deviceId.Replace("\\", "\\\\")}\"";
            return new ManagementBaseObject(ControllerDeviceClass, new Dictionary<string, object>
            {
                ["Dependent"] = dependent,
            });
        }

        /// <summary>
        /// The class after FROM in a WQL query, e.g. "Win32_USBControllerDevice" or
        /// "__InstanceCreationEvent".
        /// </summary>
        internal static string ClassOf(string query)
        {
            var words = query.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            var from = Array.FindIndex(words, w => string.Equals(w, "FROM", StringComparison.OrdinalIgnoreCase));
            return from >= 0 && from + 1 < words.Length ? words[from + 1] : string.Empty;
        }
    }
}
