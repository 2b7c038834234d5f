/*
 * Describes a connected USB device by its identity, PIDs, name, family, assets location and
 * battery status.
 */
using Altevex.AltevexApplication.Models;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceState;
using Altevex.SharedCore.Entities.Serialization;
using System;

namespace Altevex.AltevexApplication.QueryDevices
{
    public class UsbDevice
    {
        public Guid DeviceId { get; set; }

        public string DevicePid { get; set; }

        public string DonglePid { get; set; }

        public DeviceName DeviceName { get; set; }

        public DeviceFamily DeviceFamily { get; set; }

        public Uri DeviceAssetsUri { get; set; }

        public BatteryStatus BatteryStatus { get; set; }

        public int DevicePidAsInteger => ConvertDevicePidToInteger(DevicePid);

        /// <summary>
        /// Parses the PID as hexadecimal, so "1a2b" gives 6699. A null PID throws, non-hex text
        /// throws FormatException, and DevicePidAsInteger parses again on every read.
        /// </summary>
        public static int ConvertDevicePidToInteger(string pid) => int.Parse(pid, System.Globalization.NumberStyles.HexNumber);
    }
}
