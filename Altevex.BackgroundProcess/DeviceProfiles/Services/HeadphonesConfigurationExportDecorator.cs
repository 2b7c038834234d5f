/*
 * Wraps another IUpdateProfileRepository and forwards every call to it unchanged, with one added
 * step after UpdateCurrentDeviceProfile for the pid 3a3b. The inner save runs first and its
 * exceptions propagate, so no file is written when the save fails. After a successful save, the
 * same profile is written as JSON to SynProData.json under LocalDataStorageOptions.CommonDataPath,
 * replacing any earlier file. Any export error is logged and swallowed, so the caller still sees
 * success. UpdateProfile never exports, even when it targets the active profile.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.DeviceProfiles.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Models;
using Altevex.BackgroundProcess.LocalData.Serialization;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceProfiles;
using Newtonsoft.Json;

namespace Altevex.BackgroundProcess.DeviceProfiles.Services
{
    /// <summary>
    /// This class decorates an existing profile service by creating a json file containing the profile when the
    /// profile is saved
    /// </summary>
    public class HeadphonesConfigurationExportDecorator : IUpdateProfileRepository, IReadOnlyProfileRepository
    {
        /// <summary>
        /// The fixed file name means each export overwrites the previous one instead of adding a
        /// new file.
        /// </summary>
        public const string ConfigurationFileName = "SynProData.json";
        private readonly IUpdateProfileRepository _service;
        private readonly LocalDataStorageOptions _storageOptions;
        private readonly ILogger<HeadphonesConfigurationExportDecorator> _logger;

        public HeadphonesConfigurationExportDecorator(IUpdateProfileRepository updateProfileRepository, LocalDataStorageOptions storageOptions, ILogger<HeadphonesConfigurationExportDecorator> logger)
        {
            _service = updateProfileRepository;
            _storageOptions = storageOptions;
            _logger = logger;
        }
        public Task<DeviceProfile> GetActiveDeviceProfile(string devicePid)
        {
            return _service.GetActiveDeviceProfile(devicePid);
        }

        public Task<DeviceProfile> GetDeviceProfileById(Guid profileId)
        {
            return _service.GetDeviceProfileById(profileId);
        }
        public Task<AvailableDeviceProfiles> GetDeviceProfiles(string devicePid)
        {
            return _service.GetDeviceProfiles(devicePid);
        }

        public async Task UpdateCurrentDeviceProfile(string devicePid, DeviceProfile currentProfile)
        {
            await _service.UpdateCurrentDeviceProfile(devicePid, currentProfile);
            // Only this pid is exported; profiles of other devices are saved without writing a
            // file.
            if (devicePid == "3a3b")
            {
                try
                {
                    var profileAsJson = JsonConvert.SerializeObject(currentProfile, SerializationSettings.Default);
                    var exportDirectory = _storageOptions.CommonDataPath;
                    // Creates the folder along with any missing parents, and does nothing if it
                    // already exists.
                    Directory.CreateDirectory(exportDirectory);
                    var exportPath = Path.Combine(exportDirectory, ConfigurationFileName);
                    await File.WriteAllTextAsync(exportPath, profileAsJson);
                }
                catch (Exception e)
                {
                    // Because the catch takes any Exception, a file-system failure cannot fail an
                    // update that is already saved in the database.
                    _logger.LogError(e, "An exception occured while trying to save SynProData.json file");
                }
            }
        }

        public Task UpdateProfile(Guid profileId, DeviceProfile updatedProfile)
        {
            return _service.UpdateProfile(profileId, updatedProfile);
        }
    }
}
