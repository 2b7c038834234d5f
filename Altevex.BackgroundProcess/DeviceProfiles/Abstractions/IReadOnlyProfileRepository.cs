/*
 * Declares read-only profile queries; the composition root maps this interface onto the
 * IUserProfileRequestRepository registration, so the same repository serves both.
 */
using System;
using System.Threading.Tasks;
using Altevex.BackgroundProcess.DeviceProfiles.Models;

namespace Altevex.BackgroundProcess.DeviceProfiles.Abstractions
{
    public interface IReadOnlyProfileRepository
    {
        Task<DeviceProfile> GetActiveDeviceProfile(string devicePid);
        Task<DeviceProfile> GetDeviceProfileById(Guid profileId);
        Task<Altevex.SharedCore.Entities.DeviceProfiles.AvailableDeviceProfiles> GetDeviceProfiles(string devicePid);
    }
}
