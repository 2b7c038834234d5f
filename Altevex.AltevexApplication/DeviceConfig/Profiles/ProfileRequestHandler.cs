using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.Profiles.Abstractions;
using Altevex.AltevexApplication.QueryDevices;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceProfiles;

namespace Altevex.AltevexApplication.DeviceConfig.Profiles;

/// <summary>
/// The UI's side of the background process's profile API: each request is handed on to the
/// matching call of the profile HTTP client, with the device Guid turned into the device's pid
/// string as the headset configurator does.
/// </summary>
public class ProfileRequestHandler : IProfileRequestHandler
{
    private readonly IDeviceProfileHttpClient _deviceProfileHttpClient;
    private readonly IDeviceStateCollection _deviceStateCollections;
    private readonly IKeyAssignmentConfigurationChangeClient _keyAssignmentClient;
    private readonly ILightConfigurationChangeClient _lightClient;

    public ProfileRequestHandler(IDeviceProfileHttpClient deviceProfileHttpClient,
        IDeviceStateCollection deviceStateCollections, IKeyAssignmentConfigurationChangeClient keyAssignmentClient,
        ILightConfigurationChangeClient lightClient)
    {
        _deviceProfileHttpClient = deviceProfileHttpClient;
        _deviceStateCollections = deviceStateCollections;
        _keyAssignmentClient = keyAssignmentClient;
        _lightClient = lightClient;
    }

    /// <summary>
    /// The background process stores the update in the current profile and starts the new one
    /// from it, so the update is the device's current configuration: its assignments and lights,
    /// and the active profile's equalizer and headset settings.
    /// </summary>
    public async Task<DeviceProfileReference> CreateNewProfileForDevice(Guid deviceId, string newProfileName)
    {
        var pid = await _deviceStateCollections.GetPidStringFromDeviceId(deviceId);
        var activeProfile = await _deviceProfileHttpClient.GetActiveDeviceProfile(pid);
        return await _deviceProfileHttpClient.CreateNewProfile(pid,
            new CreateProfileCommandDto(newProfileName, new DeviceProfileConfigurationUpdateDto
            {
                Assignments = await _keyAssignmentClient.Get(pid),
                HeadsetSettings = activeProfile.HeadsetConfiguration,
                Equalizer = activeProfile.Equalizer,
                LightConfiguration = await _lightClient.Get(pid)
            }));
    }

    /// <summary>
    /// The background process keeps profiles per device only; it has no global profile to read.
    /// </summary>
    public Task<GlobalConfigurationProfile> GetGlobalAltevexProfile()
    {
        throw new NotSupportedException();
    }

    public async Task<AvailableDeviceProfiles> GetAvailableProfiles(string pid)
    {
        return await _deviceProfileHttpClient.GetDeviceProfiles(pid);
    }

    public async Task ChangeProfile(Guid deviceId, Guid profileId)
    {
        await _deviceProfileHttpClient.SwitchProfile(await _deviceStateCollections.GetPidStringFromDeviceId(deviceId), profileId);
    }

    public async Task Rename(Guid deviceId, Guid profileId, string newName)
    {
        await _deviceProfileHttpClient.RenameProfile(await _deviceStateCollections.GetPidStringFromDeviceId(deviceId), profileId, newName);
    }

    public async Task DeleteProfile(Guid deviceId, Guid guid)
    {
        await _deviceProfileHttpClient.DeleteProfile(await _deviceStateCollections.GetPidStringFromDeviceId(deviceId), guid);
    }

    public async Task ChangeHardwareProfile(Guid deviceId, int hardwareProfileSlot)
    {
        await _deviceProfileHttpClient.SwitchToHardwareProfile(await _deviceStateCollections.GetPidStringFromDeviceId(deviceId), hardwareProfileSlot);
    }

    /// <summary>
    /// One reference per slot (numbered from 0), the slot the background process reports as
    /// active marked so.
    /// </summary>
    public async Task<IEnumerable<DeviceHardwareProfileReference>> GetAvailableHardwareProfiles(string pid)
    {
        var slotCount = await _deviceProfileHttpClient.GetHardwareProfileCount(pid);
        var activeSlot = await _deviceProfileHttpClient.GetActiveHardwareProfile(pid);
        return Enumerable.Range(0, slotCount)
            .Select(slot => new DeviceHardwareProfileReference(slot, slot == activeSlot)).ToList();
    }
}
