/*
 * Moves cached legacy light and key-assignment configuration for pid 3a3b, or pid 3a3d as a
 * fallback, into the active device profile of 3a3b. RunDataMigrations first removes macro records
 * that do not deserialize to a macro with an id. It then builds profile and cache repositories
 * over the given context and skips the move if the profile already has a light mode or
 * assignments. Otherwise it converts the cached assignments, updates the profile and deletes the
 * cached rows. Every path that returns normally sets a per-instance flag, so later calls on the
 * same instance return immediately, even after a failure. All async repository calls are blocked
 * on with Result or Wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Altevex.BackgroundProcess.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Services;
using Altevex.BackgroundProcess.KeyAssignment;
using Altevex.BackgroundProcess.KeyAssignment.Macros;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;
using Newtonsoft.Json;

namespace Altevex.BackgroundProcess.LocalData.EfCore
{
    public class DbContextDataMigrator
    {
        /// <summary>
        /// Assigned in RunDataMigrations, not in the constructor, so the two lookup helpers below
        /// only work after that method has created the repositories.
        /// </summary>
        private ILocalDeviceConfigurationCache _localDeviceConfigurationCache;
        private IUpdateProfileRepository _deviceProfileRepository;
        private readonly ILogger<DbContextDataMigrator> _logger;
        private readonly ILogger<DeviceProfileRepository> _profileLogger;
        private readonly ILogger<DeviceConfigurationCacheRepository> _cacheLogger;
        /// <summary>
        /// Per instance and not static, unlike the flag in DbContextMigrator, so a new instance
        /// repeats the whole run.
        /// </summary>
        private bool _configurationProfileDataMigrated;

        public DbContextDataMigrator(ILogger<DbContextDataMigrator> logger, ILogger<DeviceProfileRepository> profileLogger, ILogger<DeviceConfigurationCacheRepository> cacheLogger )
        {
            _cacheLogger = cacheLogger;
            _profileLogger = profileLogger;
            _logger = logger;
        }

        /// <summary>
        /// Run migrations that cannot be done by simple EF migration
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public DeviceConfigStorageContext RunDataMigrations(DeviceConfigStorageContext context)
        {
            // The context is returned unchanged, so callers can chain this call in every case.
            if (_configurationProfileDataMigrated)
            {
                return context;
            }
            
            _logger.LogInformation("Starting data migration");

            // Runs before the profile checks, so invalid macros are purged even when the profile
            // migration is skipped; its own failures are logged and swallowed.
            DeleteInvalidMacros(context);
            //move configuration data into device profile
            _deviceProfileRepository = new DeviceProfileRepository(context, _profileLogger);
            _localDeviceConfigurationCache = new DeviceConfigurationCacheRepository(context, _cacheLogger);
            var activeProfile = _deviceProfileRepository.GetActiveDeviceProfile("3a3b").Result;
            if (activeProfile == null)
            {
                _logger.LogError("Unable to retrieve active profile for device 3a3b");
                _configurationProfileDataMigrated = true; //give up forever here
                return context;
            }
            
            // A light mode equal to the enum's default counts as "not configured", so only a
            // non-default mode means the data was already moved.
            if(activeProfile.LightConfiguration != null && activeProfile.LightConfiguration.ConfiguredLightMode != default(SharedCore.Entities.LightingConfiguration.LightConfigMode))
            {
                _logger.LogInformation("Profile already has lightconfiguration for pid 3a3b");
                _configurationProfileDataMigrated = true; //give up forever here
                return context;
            }
            
            if(activeProfile.AssignmentConfiguration != null && activeProfile.AssignmentConfiguration.FunctionAssignments.Any())
            {
                _logger.LogInformation("Profile already has assignments 3a3b");
                _configurationProfileDataMigrated = true; //give up forever here
                return context;
            }

            //get light configuration for this device or secondary device 
            var lightConfiguration = GetLightConfiguration("3a3b", "3a3d");
            
            if (lightConfiguration == null)
            {
                _logger.LogInformation($"no lightconfiguration found for '{string.Join(",", "3a3b", "3a3d")}'");
                _configurationProfileDataMigrated = true;
                return context;
            }

            // Keyed by key number on the standard layer; Add throws ArgumentException if two
            // legacy assignments share a KeyNo, and because that happens outside the try block,
            // the flag stays unset and the next call retries.
            var assignmentDictionary = new Dictionary<AssignmentLookupKey, SharedCore.Entities.KeyAssignment.FunctionAssignment>();
            //get assignment configuration for this device or secondary device 
            var assignmentConfiguration = GetAssignmentConfiguration("3a3b", "3a3d");
            // When neither pid has assignments, the profile still receives an empty
            // AssignmentProfileConfiguration alongside the migrated lighting.
            if (assignmentConfiguration?.KeyAssignments != null)
            {
                foreach (var keyAssignment in assignmentConfiguration.KeyAssignments)
                {
                    // Each legacy assignment becomes a keyboard-domain key code built from its
                    // software function type; the key number goes into the lookup key and not into
                    // the code.
                    var newKeyCode = KeyAssignmentHelper.CreateKeyCodeSequence(
                        (byte) AssignmentFunctionDomain.Keyboard,
                        (byte) keyAssignment.SoftwareFunction.Type);
                    assignmentDictionary.Add(new AssignmentLookupKey(keyAssignment.KeyNo,ButtonLayers.Standard),
                        new SharedCore.Entities.KeyAssignment.FunctionAssignment(keyAssignment.KeyNo,ButtonLayers.Standard,
                            new AssignmentFunction(newKeyCode)));
                }
            }

            activeProfile.AssignmentConfiguration = new AssignmentProfileConfiguration(assignmentDictionary);
            activeProfile.LightConfiguration = lightConfiguration;
            //save changes
            try
            {
                // Wait blocks on the async update; a failure comes out as an AggregateException,
                // which the catch below handles.
                _deviceProfileRepository.UpdateCurrentDeviceProfile(activeProfile.ProfileMetadata.DevicePid, activeProfile).Wait();
                
                
                // Takes the first matching row for either pid, so it may not be the row the
                // configuration was read from, and a second row for the other pid is left in
                // place.
                var storedLightConfiguration= context.StoredDeviceConfiguration.AsTracking()
                    .FirstOrDefault(x =>(x.DevicePid == "3a3b" || x.DevicePid == "3a3d") && x.ConfigurationType == CachedConfigurationType.LightConfiguration);
                var storedAssignmentConfiguration = context.StoredDeviceConfiguration.AsTracking()
                    .FirstOrDefault(x =>(x.DevicePid == "3a3b" || x.DevicePid == "3a3d") && x.ConfigurationType == CachedConfigurationType.KeyAssignmentConfiguration);

                if (storedLightConfiguration == null)
                {
                    _logger.LogInformation("failed to get the stored light configuration");
                }
                else
                {
                    context.StoredDeviceConfiguration.Remove(storedLightConfiguration);
                }
                if (storedAssignmentConfiguration == null)
                {
                    _logger.LogInformation("failed to get the stored assignment configuration");
                }
                else
                {
                    context.StoredDeviceConfiguration.Remove(storedAssignmentConfiguration);
                }
                
                // Commits the removals of the cached rows; when neither row was found this saves
                // nothing.
                context.SaveChanges();

                _configurationProfileDataMigrated = true;
            }
            catch (Exception e)
            {
                _logger.LogInformation("error while updating profile",e.Message,e);
                _configurationProfileDataMigrated = true; //give up forever here
                return context;
            }
            
            
            _logger.LogInformation("Configuration data migrated");
            return context;
        }

        /// <summary>
        /// Returns SharedCore.Entities.LightingConfiguration.DeviceLightConfiguration primary device color configurations, or if none found, the secondary device color configurations
        /// </summary>
        /// <param name="primaryDevicePid"></param>
        /// <param name="secondaryDevicePid"></param>
        /// <returns></returns>
        private SharedCore.Entities.LightingConfiguration.DeviceLightConfiguration GetLightConfiguration(string primaryDevicePid, string secondaryDevicePid)
        {
            // A cache whose light mode is the default value is treated as absent, so the secondary
            // pid is tried next.
            var configCache = _localDeviceConfigurationCache.GetCachedLightConfiguration(primaryDevicePid).Result;
            
            if(configCache != null && configCache.ConfiguredLightMode != default(SharedCore.Entities.LightingConfiguration.LightConfigMode))
            {
                return configCache;
            }
            
            configCache = _localDeviceConfigurationCache.GetCachedLightConfiguration(secondaryDevicePid).Result;
            
            if(configCache != null && configCache.ConfiguredLightMode != default(SharedCore.Entities.LightingConfiguration.LightConfigMode))
            {
                return configCache;
            }
            
            return null; //we give up
        }
        
        /// <summary>
        ///  Returns SharedCore.Entities.DeviceProfiles.KeyAssignment.LegacyKeyAssignmentConfiguration primary key assignment configurations, or if none found, the secondary key assignment configurations
        /// </summary>
        /// <param name="primaryDevicePid"></param>
        /// <param name="secondaryDevicePid"></param>
        /// <returns></returns>
        private SharedCore.Entities.DeviceProfiles.KeyAssignment.LegacyKeyAssignmentConfiguration GetAssignmentConfiguration(string primaryDevicePid, string secondaryDevicePid)
        {
            // Like lighting, a cache without any key assignments counts as absent, so the
            // secondary pid is tried.
            var cache = _localDeviceConfigurationCache.GetCachedKeyAssignmentConfiguration(primaryDevicePid).Result;
            
            if(cache?.KeyAssignments != null && cache.KeyAssignments.Any())
            {
                return cache;
            }
            
            cache = _localDeviceConfigurationCache.GetCachedKeyAssignmentConfiguration(secondaryDevicePid).Result;
            
            if(cache?.KeyAssignments != null && cache.KeyAssignments.Any())
            {
                return cache;
            }

            return null; //we give up
        }

        /// <summary>
        /// Loads every macro record, then removes those whose stored JSON gives a null DTO or an
        /// empty MacroId.
        /// </summary>
        private void DeleteInvalidMacros(DeviceConfigStorageContext context)
        {
            try
            {
                // ToList copies the records first, so removing from the context inside the loop
                // does not disturb the enumeration.
                foreach (var macro in context.MacroRecords.ToList())
                {
                    // A record whose JSON fails to parse throws here, which ends the loop before
                    // SaveChanges, so no removals from this run are saved.
                    var macroDto = JsonConvert.DeserializeObject<SharedCore.IPC.DTO.Results.MacroDto>(macro.MacroData);
                    if (macroDto == null || macroDto.MacroId == Guid.Empty)
                    {
                        context.Remove(macro);
                    }
                }

                context.SaveChanges();
            }
            catch (Exception e)
            {
                _logger.LogError(e,"Error occured while deleting invalid macros");
            }
        }
        
    }
}
