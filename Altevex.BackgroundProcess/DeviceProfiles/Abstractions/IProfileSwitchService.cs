/*
 * Switches a device either to a software profile identified by Guid or to a hardware profile slot
 * given by number, and reports the profile count and the active hardware slot.
 */
using System;
using System.Threading.Tasks;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.SharedCore.Abstractions;

namespace Altevex.BackgroundProcess.DeviceProfiles.Abstractions
{
    public interface IProfileSwitchService
    {
        Task SwitchProfile(string pid, Guid profileId);

        Task SwitchToHardwareProfile(string pid, int profileSlotNumber);
        Task<int> GetProfileCount(string pid);
        Task<int> GetActiveHardwareProfile(string pid);
    }
}
