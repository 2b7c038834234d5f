using Microsoft.EntityFrameworkCore;
using Altevex.Infrastructure.LocalData.Storage.Models;

#nullable disable

namespace Altevex.Infrastructure.LocalData.Storage
{
    /// <summary>
    /// EF context for the local SQLite store; its model is configured by convention alone, as both
    /// overrides are empty.
    /// </summary>
    public class LocalProfilesContext : DbContext
    {
        public LocalProfilesContext(DbContextOptions<LocalProfilesContext> options)
            : base(options)
        {
        }

        /// <summary>
        /// Maps to the StoredDeviceConfiguration table by this property's name.
        /// </summary>
        public DbSet<DeviceConfigurationCache> StoredDeviceConfiguration { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
        }
    }
}
