/*
 * Carries the id of an existing profile and the new name to give it; both can be reassigned.
 */
using System;

namespace Altevex.SharedCore.Entities.DeviceProfiles
{
    public class RenameProfileCommandDto
    {
        public RenameProfileCommandDto(Guid profileId, string newProfileName)
        {
            ProfileId = profileId;
            NewProfileName = newProfileName;
        }

        public Guid ProfileId { get; set; }
        public string NewProfileName { get; set; }
    }
}
