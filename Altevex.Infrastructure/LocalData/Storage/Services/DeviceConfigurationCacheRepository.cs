/*
 * Caches each device's light configuration in the local profiles database as a JSON payload keyed
 * by device PID. Reads return a NotFound sentinel when no row exists. Stores update the existing
 * row or add a new one, then save. The database context is created only when first used.
 */
using Microsoft.EntityFrameworkCore;
using Altevex.Infrastructure.LocalData.Storage.Models;
using Altevex.AltevexApplication.Abstractions;
using Altevex.SharedCore.Entities.LightingConfiguration;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Altevex.Infrastructure.LocalData.Storage.Services
{
    public class DeviceConfigurationCacheRepository : ILocalDeviceConfigurationCache
    {
        private readonly Lazy<LocalProfilesContext> _lazyContext;
        private LocalProfilesContext _dbContext => _lazyContext.Value;
        /// <summary>
        /// Shared by all instances and used only when writing payloads, giving camelCase property
        /// names and enums as names.
        /// </summary>
        private static readonly JsonSerializerSettings _serializerSettings;

        static DeviceConfigurationCacheRepository()
        {
            _serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
                Converters = new List<JsonConverter> { new StringEnumConverter() }
            };
        }

        public DeviceConfigurationCacheRepository(Lazy<LocalProfilesContext> lazyDbContext)
        {
            _lazyContext = lazyDbContext;
        }

        public async Task<DeviceLightConfiguration> GetCachedLightConfiguration(string pid)
        {
            // SingleOrDefaultAsync throws if more than one row has this PID; the store method
            // keeps one row per PID by updating in place.
            var rec = await _dbContext.StoredDeviceConfiguration.SingleOrDefaultAsync(x => x.DevicePid == pid).ConfigureAwait(false);
            // Reads use default settings; Newtonsoft matches property names case-insensitively and
            // parses enum names, so camelCase payloads written below still map back.
            return rec == null ? DeviceLightConfiguration.NotFound : JsonConvert.DeserializeObject<DeviceLightConfiguration>(rec.Payload);
        }

        public async Task StoreLightConfigurationInCache(string pid, DeviceLightConfiguration lightConfiguration)
        {
            var rec = await _dbContext.StoredDeviceConfiguration.SingleOrDefaultAsync(x => x.DevicePid == pid).ConfigureAwait(false);
            if (rec != null)
            {
                rec.Payload = JsonConvert.SerializeObject(lightConfiguration, _serializerSettings);
                // Records the time of this write in UTC.
                rec.Timestamp = DateTimeOffset.UtcNow;
                _dbContext.Update(rec);
            }
            else // does not exist, create new
            {
                var newConfig = new DeviceConfigurationCache
                {
                    ConfigurationType = CachedConfigurationType.LightConfiguration,
                    DevicePid = pid,
                    Payload = JsonConvert.SerializeObject(lightConfiguration, _serializerSettings),
                    Timestamp = DateTimeOffset.UtcNow
                };
                _dbContext.Add(newConfig);
            }

            // One save covers both branches, so the update or insert is persisted only here.
            await _dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
