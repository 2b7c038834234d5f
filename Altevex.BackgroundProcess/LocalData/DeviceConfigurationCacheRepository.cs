/*
 * Caches light and key-assignment configurations per device PID as JSON rows in the
 * StoredDeviceConfiguration table. Each public get/store pair calls one of two generic helpers and
 * passes a CachedConfigurationType tag. A store serializes with camelCase names and string enums,
 * updates the matching row or adds a new one, then saves. A read queries without tracking,
 * deserializes the payload and falls back to the type's NotFound value when no row exists. A
 * SQLite error with code 1 during a read applies pending migrations before the exception is
 * rethrown.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.SharedCore.Entities.DeviceProfiles.KeyAssignment;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.LocalData
{
    public class DeviceConfigurationCacheRepository : ILocalDeviceConfigurationCache
    {
        /// <summary>
        /// Static, so all repository instances share it and only one of them at a time checks for
        /// and applies migrations.
        /// </summary>
        private static readonly object _databaseFallbackMigrationLock = new object();

        private static readonly JsonSerializerSettings _serializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver()
            {
                NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy(),
            },
            Converters = new List<JsonConverter>
            {
                new Newtonsoft.Json.Converters.StringEnumConverter()
            }
        };

        private readonly DeviceConfigStorageContext _dbContext;
        private readonly ILogger<DeviceConfigurationCacheRepository> _logger;
        public DeviceConfigurationCacheRepository(DeviceConfigStorageContext dbContext, ILogger<DeviceConfigurationCacheRepository> logger)
        {
            _dbContext = dbContext;
            _logger = logger;
        }

        public async Task<DeviceLightConfiguration> GetCachedLightConfiguration(string pid)
        {
            var cachedValue = await GetCachedDeviceConfiguration<DeviceLightConfiguration>(pid, CachedConfigurationType.LightConfiguration);
            // For the configuration types used here, default(T) is null, so a missing row turns
            // into NotFound rather than null.
            return cachedValue ?? DeviceLightConfiguration.NotFound;
        }

        public async Task StoreLightConfigurationInCache(string pid, DeviceLightConfiguration lightConfiguration)
        {
           await StoreDeviceConfigurationInCache(pid, CachedConfigurationType.LightConfiguration, lightConfiguration);
        }

        public async Task<LegacyKeyAssignmentConfiguration> GetCachedKeyAssignmentConfiguration(string pid)
        {
            var cachedValue = await GetCachedDeviceConfiguration<LegacyKeyAssignmentConfiguration>(pid, CachedConfigurationType.KeyAssignmentConfiguration);
            return cachedValue ?? LegacyKeyAssignmentConfiguration.NotFound;
        }

        public async Task StoreKeyAssignmentConfigurationInCache(string pid, LegacyKeyAssignmentConfiguration keyAssignmentConfiguration)
        {
            await StoreDeviceConfigurationInCache(pid, CachedConfigurationType.KeyAssignmentConfiguration, keyAssignmentConfiguration);
        }

        /// <summary>
        /// Both branches serialize with the same settings. SaveChangesAsync then commits the staged
        /// add or update in one call.
        /// </summary>
        private async Task StoreDeviceConfigurationInCache<T>(string pid, CachedConfigurationType type, T configuration)
        {
            var existingRecord = await GetExistingRecord(pid, type); 
            if (existingRecord != null)
            {
                UpdateExistingRecord(existingRecord, JsonConvert.SerializeObject(configuration, _serializerSettings));
            }
            else
            {
                AddNewRecord(pid, type, JsonConvert.SerializeObject(configuration, _serializerSettings));
            }
            await _dbContext.SaveChangesAsync();
        }

        private async Task<T> GetCachedDeviceConfiguration<T>(string pid, CachedConfigurationType type)
        {
            try
            {
                var cachedValue = await GetExistingRecordWithoutTracking(pid, type);
                // No row gives default(T). Otherwise the stored payload is deserialized into T.
                return cachedValue == null ? default(T) : JsonConvert.DeserializeObject<T>(cachedValue.Payload);
            }
            catch (Microsoft.Data.Sqlite.SqliteException ex)
            {
                // Code 1 is SQLite's generic SQLITE_ERROR result. It is taken as a sign that the
                // database file or its schema is missing, so migrations are applied.
                if(ex.SqliteErrorCode == 1)
                {
                    _logger.LogError(ex, "Database file missing or database is in incorrect state, attempting to migrate");
                    MigrateDatabase();

                }
                else
                {
                    _logger.LogError(ex, "Unknown Sqlite Error occured");
                }
                // Rethrows in both branches with the original stack. The current read still fails
                // even after a migration.
                throw;
            }
        }

        private void AddNewRecord(string pid, CachedConfigurationType type, string payload)
        {
            var record = new DeviceConfigurationCache()
            {
                ConfigurationType = type,
                DevicePid = pid,
                Payload = payload,
                Timestamp = DateTimeOffset.UtcNow
            };
            // Add only stages the row. Id is left empty, and EF Core's convention generates a Guid
            // key when a Guid-keyed entity is added.
            _dbContext.Add(record);
        }

        private void UpdateExistingRecord(DeviceConfigurationCache existingRecord, string payload)
        {
            existingRecord.Payload = payload;
            existingRecord.Timestamp = DateTimeOffset.UtcNow;
            // The record is already tracked because GetExistingRecord loaded it with tracking.
            // Update marks all its columns modified.
            _dbContext.Update(existingRecord);
        }

        private async Task<DeviceConfigurationCache> GetExistingRecord(string pid, CachedConfigurationType type)
        {
            var records = await _dbContext.StoredDeviceConfiguration.Where(x => x.DevicePid == pid && x.ConfigurationType == type).ToListAsync();
            // When duplicates exist, the row with the earliest Timestamp is chosen. The ordering
            // runs in memory after the query.
            return records.OrderBy(x => x.Timestamp).FirstOrDefault();
        }

        private async Task<DeviceConfigurationCache> GetExistingRecordWithoutTracking(string pid, CachedConfigurationType type)
        {
            var records = await _dbContext.StoredDeviceConfiguration.AsNoTracking().Where(x => x.DevicePid == pid && x.ConfigurationType == type).ToListAsync();
            // Returns null for an empty result, because First would throw on an empty list.
            if (!records.Any())
            {
                return null;
            }
            return records.OrderBy(x => x.Timestamp).First();
        }

        private void MigrateDatabase()
        {
            lock (_databaseFallbackMigrationLock)
            {
                // The check runs inside the lock. A caller that waited while another thread
                // migrated finds no pending migrations and skips Migrate.
                if (_dbContext.Database.GetPendingMigrations().Count() > 0)
                {
                    _logger.LogWarning("Applying DB migrations from repository");
                    _dbContext.Database.Migrate();
                }
            }
        }
    }
}
