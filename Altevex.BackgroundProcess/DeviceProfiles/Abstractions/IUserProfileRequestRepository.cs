/*
 * Extends the read-only profile repository with user-driven operations: deleting an inactive
 * profile with a success flag, updating and creating a profile with a Guid result, and choosing a
 * device's active profile.
 */
using Altevex.SharedCore.Entities.DeviceProfiles;
using System;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.DeviceProfiles.Abstractions
{
    public interface IUserProfileRequestRepository : IReadOnlyProfileRepository
    {
        Task<bool> TryDeleteInactiveDeviceProfile(Guid profileId);
        Task<Guid> UpdateProfileAndCreateNew(string devicePid, CreateProfileCommandDto profileUpdate);
        Task SetActiveProfileForDevice(string pid, Guid selectedProfileId);
    }
}
