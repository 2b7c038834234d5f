/*
 * Extends the read-only profile repository contract with two async writes: one for the current
 * profile of a device PID, and one for a profile by ID.
 */
using Altevex.BackgroundProcess.DeviceProfiles.Models;
using System;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.DeviceProfiles.Abstractions
{
    public interface IUpdateProfileRepository : IReadOnlyProfileRepository
    {
        Task UpdateCurrentDeviceProfile(string devicePid, DeviceProfile currentProfile);

        Task UpdateProfile(Guid profileId, DeviceProfile updatedProfile);
    }
}
