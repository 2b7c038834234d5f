/*
 * Stores device profiles as JSON strings in ConfigurationProfileRecord rows of
 * DeviceConfigStorageContext. Rows are keyed by ProfileId and grouped by DevicePid, and the code
 * expects at most one row per pid to be flagged IsCurrentProfile; the SingleOrDefault lookups on
 * that flag throw otherwise. When a pid has no rows, a read creates an empty active profile
 * through CreateAndGetNewProfile and CreateEmptyActiveProfile, so callers always get a profile
 * back. Writes either rewrite a row's payload in place or move the active flag, and each write
 * method calls SaveChangesAsync itself. Switching or forking a profile clears the old flag and
 * saves it before the new one is set, inside a database transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.DeviceProfiles.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Models;
using Altevex.BackgroundProcess.KeyAssignment;
using Altevex.BackgroundProcess.LocalData;
using Altevex.BackgroundProcess.LocalData.Entities;
using Altevex.BackgroundProcess.LocalData.Serialization;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceProfiles;
using Newtonsoft.Json;

namespace Altevex.BackgroundProcess.DeviceProfiles.Services
{
    public class DeviceProfileRepository : IUpdateProfileRepository, IReadOnlyProfileRepository, IUserProfileRequestRepository
    {
        private readonly DeviceConfigStorageContext _dbContext;
        private readonly ILogger<DeviceProfileRepository> _logger;

       
        public DeviceProfileRepository(DeviceConfigStorageContext dbContext, ILogger<DeviceProfileRepository> logger)
        {
            this._dbContext = dbContext;
            this._logger = logger;
        }

        
        public async Task<DeviceProfile> GetActiveDeviceProfile(string devicePid)
        {
            // When the pid has no active row, an empty active profile is created instead, so the
            // first read for a new device writes a row.
            var profileRecord = await GetActiveProfileRecord(devicePid) ?? await CreateAndGetNewProfile(devicePid);

            var profileAsJson = profileRecord.DeviceProfile;
            // A payload holding the JSON literal null deserializes to null; it is turned into an
            // InvalidOperationException instead of being returned.
            return JsonConvert.DeserializeObject<DeviceProfile>(profileAsJson) ?? throw new InvalidOperationException();
        }

        public async Task<DeviceProfile> GetDeviceProfileById(Guid profileId)
        {
            // Only the JSON column is projected. An unknown id gives null, which is reported below
            // as an ArgumentException.
            var profileRecord = await _dbContext.DeviceProfiles.AsTracking().Where(x => x.ProfileId == profileId)
                .Select(record => record.DeviceProfile).SingleOrDefaultAsync();
            if (profileRecord == null)
            {
                throw new ArgumentException($"Profile with Id {profileId} could not be found");
            }

            var jsonPayload = JsonConvert.DeserializeObject<DeviceProfile>(profileRecord);
            if (jsonPayload == null)
            {
                throw new InvalidOperationException($"The saved state of the device profile with Id {profileId} was invalid");
            }

            return jsonPayload;
        }
        public async Task<AvailableDeviceProfiles> GetDeviceProfiles(string devicePid)
        {
            var result = await _dbContext.DeviceProfiles.AsNoTracking()
                .Where(x => x.DevicePid == devicePid)
                .ToListAsync();
            // A pid with no stored profiles gets one created, and that profile is active, so the
            // returned list is never empty.
            if (!result.Any())
            {
                var newProfile = await CreateAndGetNewProfile(devicePid);
                result.Add(newProfile);
            }

            // Select is deferred, so each payload is deserialized to read its name only when
            // AvailableDeviceProfiles enumerates the sequence, not here.
            var references = result.Select(x =>
            {
                return new DeviceProfileReference(x.ProfileId, x.GetDeviceProfileFromPayload().ProfileMetadata.ProfileName, x.IsCurrentProfile);
            });
            return new AvailableDeviceProfiles(references);
        }
        public async Task<bool> TryDeleteInactiveDeviceProfile(Guid profileId)
        {
            var target = await _dbContext.DeviceProfiles.SingleOrDefaultAsync(x => x.ProfileId == profileId);
            if (target == null)
            {
                _logger.LogWarning($"Trying to delete profile with id {profileId} which does not exist");
                return false;
            }

            // The active profile is never removed; a caller must first switch to another profile
            // through SetActiveProfileForDevice.
            if (target.IsCurrentProfile)
            {
                _logger.LogError("Deleting the active profile is forbidden");
                return false;
            }

            _dbContext.DeviceProfiles.Remove(target);
            // Both catch blocks rethrow unchanged. Only the not-found and active cases return
            // false, and database failures reach the caller.
            try
            {
                var updatedRecords = await _dbContext.SaveChangesAsync();
                return true;
            }
            catch (DbUpdateException exception)
            {
                throw;
            }
            catch (DBConcurrencyException e)
            {
                throw;
            }
        }

        public async Task UpdateCurrentDeviceProfile(string devicePid, DeviceProfile currentProfile)
        {
            // The stored payload is replaced wholesale by this serialized profile, not merged with
            // it.
            var newPayload = JsonConvert.SerializeObject(currentProfile, SerializationSettings.Default);

            // The row is found by the profile's own id. devicePid is used only in the error
            // message and is not compared with the row's DevicePid.
            var record = await _dbContext.DeviceProfiles.SingleOrDefaultAsync(x => x.ProfileId == currentProfile.ProfileMetadata.ProfileId);
            if (record == null)
            {
                throw new ArgumentException($"No profile with the given Id {currentProfile.ProfileMetadata.ProfileId} could be found");
            }

            // Only the active row may be rewritten through this path; inactive profiles are
            // updated through UpdateProfile.
            if (!record.IsCurrentProfile)
            {
                throw new InvalidOperationException($"Profile with Id {currentProfile.ProfileMetadata.ProfileId} is not the active profile for {devicePid}");
            }

            record.DeviceProfile = newPayload;
            try
            {
                var updatedRecords = await _dbContext.SaveChangesAsync();
            }
            catch (DbUpdateException exception)
            {
                throw;
            }
        }

        public async Task UpdateProfile(Guid profileId, DeviceProfile profileUpdate)
        {
            // AsTracking lets SaveChangesAsync see the change made by OverwriteProfilePayload.
            // Unlike UpdateCurrentDeviceProfile, this accepts both active and inactive rows.
            var target = await _dbContext.DeviceProfiles.AsTracking().SingleOrDefaultAsync(x => x.ProfileId == profileId);
            if (target == null)
            {
                throw new ArgumentException($"No profile with Id {profileId} could be found");
            }

            target.OverwriteProfilePayload(profileUpdate);
            await _dbContext.SaveChangesAsync();
        }

        public async Task<Guid> UpdateProfileAndCreateNew(string devicePid, CreateProfileCommandDto profileUpdate)
        {
            // The active row is loaded with tracking before the transaction starts, so the payload
            // and flag edits below are saved.
            var activeRecord = await _dbContext.DeviceProfiles.AsTracking().SingleOrDefaultAsync(x => x.DevicePid == devicePid && x.IsCurrentProfile);
            var transaction = await _dbContext.Database.BeginTransactionAsync();
            try
            {
                // The four configuration sections from the command replace those of the active
                // profile, while ProfileMetadata is left as stored.
                var currentProfile = activeRecord.GetDeviceProfileFromPayload();
                currentProfile.AssignmentConfiguration = AssignmentProfileConfiguration.FromFunctionAssignments(profileUpdate.ConfigurationUpdate.Assignments);
                currentProfile.Equalizer = profileUpdate.ConfigurationUpdate.Equalizer;
                currentProfile.HeadsetSettings = profileUpdate.ConfigurationUpdate.HeadsetSettings;
                currentProfile.LightConfiguration = profileUpdate.ConfigurationUpdate.LightConfiguration;

                // The old active row also takes the new configuration and then loses its flag.
                // Saving this first means no save leaves two active rows for the pid.
                activeRecord.UpdateProfileConfiguration(currentProfile);
                activeRecord.IsCurrentProfile = false;

                await _dbContext.SaveChangesAsync();

                // A fresh record with a new ProfileId, already flagged active, receives the same
                // configuration and the requested name.
                var newProfileRecord = CreateEmptyActiveProfile(devicePid);
                newProfileRecord.UpdateProfileConfiguration(currentProfile);
                newProfileRecord.SetProfileName(profileUpdate.NewProfileName);

                _dbContext.DeviceProfiles.Add(newProfileRecord);
                await _dbContext.SaveChangesAsync();

                // Both saves become durable together here. If anything throws earlier, the finally
                // block disposes the uncommitted transaction, which rolls both saves back.
                await transaction.CommitAsync();

                return newProfileRecord.ProfileId;
            }
            finally
            {
                transaction?.Dispose();
            }
        }

        public async Task SetActiveProfileForDevice(string pid, Guid selectedProfileId)
        {
            // Both rows are tracked so the flag changes are saved. If selectedProfileId is already
            // active, both queries return the same tracked entity: its flag is set false, then
            // true, so it stays active.
            var activeRecord = await _dbContext.DeviceProfiles.AsTracking().SingleOrDefaultAsync(x => x.IsCurrentProfile && x.DevicePid == pid);
            if (activeRecord == null)
            {
                throw new InvalidOperationException($"No active profile found for PID {pid}");
            }

            // Filtering on pid as well keeps a profile that belongs to another device from
            // becoming active here.
            var selectedProfile = await _dbContext.DeviceProfiles.AsTracking().SingleOrDefaultAsync(x => x.ProfileId == selectedProfileId && x.DevicePid == pid);
            if (selectedProfile == null)
            {
                throw new ArgumentException($"No profile with Id {selectedProfileId} found for device {pid}");
            }

            
            // Clearing the old flag and saving it before setting the new one keeps at most one
            // active row at each save. The transaction commits the two saves as one.
            var transaction = await _dbContext.Database.BeginTransactionAsync();
            activeRecord.IsCurrentProfile = false;
            await _dbContext.SaveChangesAsync();
            selectedProfile.IsCurrentProfile = true;
            await _dbContext.SaveChangesAsync();
            await transaction.CommitAsync();
        }

        /// <summary>
        /// The record is read without tracking because callers only deserialize its payload. A pid
        /// with two active rows makes SingleOrDefaultAsync throw.
        /// </summary>
        private async Task<ConfigurationProfileRecord?> GetActiveProfileRecord(string devicePid)
        {
            var profile = await _dbContext.DeviceProfiles.AsNoTracking()
                .SingleOrDefaultAsync(x => x.DevicePid == devicePid && x.IsCurrentProfile);
            return profile;
        }

        private async Task<ConfigurationProfileRecord> CreateAndGetNewProfile(string devicePid)
        {
            var newProfile = CreateEmptyActiveProfile(devicePid);
            // The row is added as active without checking for an existing active row; both callers
            // invoke this only after finding no row for the pid.
            _dbContext.Add(newProfile);

            var profile = newProfile;
            try
            {
                var updatedRecords = await _dbContext.SaveChangesAsync();
            }
            catch (DbUpdateException e)
            {
                // A failed insert may mean another caller already created a row for the pid, so
                // any row for that pid is returned instead. If none exists, the original
                // DbUpdateException is rethrown, and SingleOrDefaultAsync throws if the pid has
                // several rows.
                _logger.LogError(e, "Error creating new Profile, attempt to query again");
                profile = await _dbContext.DeviceProfiles.SingleOrDefaultAsync(x => x.DevicePid == devicePid);
                if (profile == null)
                {
                    _logger.LogError("Error while trying to query again fir profile");
                    throw;
                }
            }
            catch (DBConcurrencyException e)
            {
                _logger.LogError(e, "Error creating new Profile");
                throw;
            }

            return profile;
        }

        private static ConfigurationProfileRecord CreateEmptyActiveProfile(string devicePid)
        {
            // Every new profile gets a new Guid and DeviceFamily.Synpound, whatever the pid.
            var metadata = new DeviceProfileMetadata
            {
                DeviceFamily = DeviceFamily.Synpound,
                DevicePid = devicePid,
                ProfileId = Guid.NewGuid()
            };
            
            // All four configuration sections start null; UpdateProfileAndCreateNew and payload
            // overwrites fill them in.
            var altevexDeviceProfile = new DeviceProfile(metadata)
            {
                HeadsetSettings = null,
                Equalizer = null,
                LightConfiguration = null,
                AssignmentConfiguration = null
            };

            // The record's ProfileId copies the metadata id, so lookups by ProfileId match the id
            // inside the JSON. IsCurrentProfile starts true, which makes a new record the pid's
            // active profile without a separate step.
            var entity = new ConfigurationProfileRecord
            {
                DevicePid = devicePid,
                DeviceProfile = JsonConvert.SerializeObject(altevexDeviceProfile, SerializationSettings.Default),
                ProfileId = altevexDeviceProfile.ProfileMetadata.ProfileId,
                IsCurrentProfile = true,
            };
            return entity;
        }
    }
}
