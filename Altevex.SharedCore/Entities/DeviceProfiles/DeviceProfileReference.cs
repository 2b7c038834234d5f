/*
 * Points to a saved profile by id and name. IsActive is set only by the constructor and defaults
 * to false.
 */
using System;

namespace Altevex.SharedCore.Entities.DeviceProfiles
{
    public class DeviceProfileReference
    {
        public DeviceProfileReference(Guid profileId, string profileName, bool isActive = false)
        {
            ProfileId = profileId;
            ProfileName = profileName;
            IsActive = isActive;
        }

        public Guid ProfileId { get; set; }
        public string ProfileName { get; set; }

        public bool IsActive { get; }
    }
}
