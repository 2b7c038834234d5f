/*
 * Carries the id of the profile to make active; the id cannot change after construction.
 */
using System;

namespace Altevex.SharedCore.Entities.DeviceProfiles.Commands
{
    public class ChangeActiveProfileCommandDto
    {
        public ChangeActiveProfileCommandDto(Guid selectedProfileId)
        {
            SelectedProfileId = selectedProfileId;
        }

        public Guid SelectedProfileId { get; }
    }
}
