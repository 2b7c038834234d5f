/*
 * Wraps a list of profile references. NoProfiles is one shared empty instance, and because
 * AvailableProfiles is settable, assigning it there changes it for every holder.
 */
using System.Collections.Generic;

namespace Altevex.SharedCore.Entities.DeviceProfiles
{
    public class AvailableDeviceProfiles
    {
        public IEnumerable<DeviceProfileReference> AvailableProfiles { get; set; }

        public static readonly AvailableDeviceProfiles NoProfiles = new AvailableDeviceProfiles(
            new List<DeviceProfileReference>());

        public AvailableDeviceProfiles(IEnumerable<DeviceProfileReference> availableProfiles)
        {
            AvailableProfiles = availableProfiles;
        }
    }
}
