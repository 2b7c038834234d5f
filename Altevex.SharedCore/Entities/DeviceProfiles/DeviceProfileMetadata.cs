/*
 * Names a saved profile by id and name, and ties it to a device pid and family.
 */
using System;

namespace Altevex.SharedCore.Entities.DeviceProfiles
{
    public class DeviceProfileMetadata
    {
        public Guid ProfileId { get; set; }
        public string ProfileName { get; set; }

        public string DevicePid { get; set; }
        public DeviceFamily DeviceFamily { get; set; }
    }
}
