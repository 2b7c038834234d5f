/*
 * Manages device profiles by pid. It reads the active and available profiles, creates, renames,
 * deletes and switches them, and updates the current profile's configuration and equalizer.
 */
using System;
using System.Threading.Tasks;

using Altevex.AltevexApplication.ConfigureDevice.Profiles.Models;
using Altevex.SharedCore.Entities.DeviceProfiles;
using Altevex.SharedCore.Entities.HeadsetConfigurationModels;

namespace Altevex.AltevexApplication.DeviceConfig.Profiles.Abstractions;

public interface IDeviceProfileHttpClient
{
    Task UpdateEqualizerActiveState(string pid, bool eqIsActive);
    Task UpdateEqualizerBandConfiguration(string pid, OutputEqConfiguration eqBandConfiguration);
    Task<GenericDeviceProfile> GetActiveDeviceProfile(string pid);
    Task<AvailableDeviceProfiles> GetDeviceProfiles(string pid);
    /// <summary>
    /// Creation returns a DeviceProfileReference for the new profile.
    /// </summary>
    Task<DeviceProfileReference> CreateNewProfile(string pid, CreateProfileCommandDto configurationUpdate);
    Task SwitchProfile(string pid, Guid selectedProfileId);
    /// <summary>
    /// Software profiles are addressed by Guid and hardware profiles by an int slot.
    /// GetHardwareProfileCount and GetActiveHardwareProfile report matching ints.
    /// </summary>
    Task SwitchToHardwareProfile(string pid, int selectedProfileSlot);
    Task UpdateCurrentProfileConfiguration(string pid, DeviceProfileConfigurationUpdateDto configurationUpdate);
    Task RenameProfile(string pid, Guid profileId, string newProfileName);
    Task DeleteProfile(string pid, Guid selectedProfileId);
    Task<int> GetHardwareProfileCount(string pid);
    Task<int> GetActiveHardwareProfile(string pid);
}
