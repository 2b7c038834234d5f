/*
 * Per-device view model whose identity is the Guid alone: two overviews with the same Id count as
 * equal whatever their PID, name or other settable properties hold.
 */
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.AltevexApplication.Models;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceState;
using Altevex.SharedCore.Entities.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Altevex.AltevexApplication.QueryDevices
{
    public class DeviceOverview
    {
        public DeviceOverview(Guid id, string devicePid) => (Id, DevicePid) = (id, devicePid);

        public Guid Id { get; }
        public string DevicePid { get; }
        public string DonglePid { get; set; }
        public DeviceName DeviceName { get; set; }
        /// <summary>
        /// Where the device name is placed on the stage, as a margin string "left,top,right,bottom".
        /// </summary>
        public string DeviceNameStagePosition { get; set; }
        public DeviceFamily DeviceFamily { get; set; }
        public Uri DeviceAssetsPath { get; set; }
        public BatteryStatus BatteryStatus { get; set; }
        public object LightSettings { get; set; }
        public IEnumerable<DisplayData> DeviceDisplayData { get; set; } 
        /// <summary>
        /// Evaluated on every access; Single throws when no entry, or more than one entry, has the
        /// identifier "Main", and it also throws when DeviceDisplayData is null.
        /// </summary>
        public DisplayData MainDisplayData => DeviceDisplayData.Single(d => d.Identifier == "Main");

        /// <summary>
        /// Null or any object that is not a DeviceOverview yields false; the hash code uses the
        /// same Id, so sets and dictionaries stay consistent with Equals.
        /// </summary>
        public override bool Equals(object obj) => Id.Equals((obj as DeviceOverview)?.Id);
        public override int GetHashCode() => Id.GetHashCode();
    }
}
