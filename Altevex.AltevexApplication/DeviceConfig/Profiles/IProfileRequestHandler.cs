/*
 * Handles profile requests, mostly by device Guid, though listing available software and hardware
 * profiles takes a pid string. Software profiles are named by Guid and hardware profiles by int
 * slot. The global profile getter needs no device.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Altevex.AltevexApplication.QueryDevices;
using Altevex.SharedCore.Entities.DeviceProfiles;

namespace Altevex.AltevexApplication.DeviceConfig.Profiles;

public interface IProfileRequestHandler
{
    Task<DeviceProfileReference> CreateNewProfileForDevice(Guid deviceId, string newProfileName);
    Task<GlobalConfigurationProfile> GetGlobalAltevexProfile();
    Task<AvailableDeviceProfiles> GetAvailableProfiles(string pid);
    Task ChangeProfile(Guid deviceId, Guid profileId);
    Task Rename(Guid deviceId, Guid profileId, string newName);
    Task DeleteProfile(Guid deviceId, Guid guid);
    Task ChangeHardwareProfile(Guid deviceId, int hardwareProfileSlot);
    Task<IEnumerable<DeviceHardwareProfileReference>> GetAvailableHardwareProfiles(string pid);
}
