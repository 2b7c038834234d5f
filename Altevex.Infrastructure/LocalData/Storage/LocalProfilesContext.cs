using Microsoft.EntityFrameworkCore;
using Altevex.Infrastructure.LocalData.Storage.Models;

#nullable disable

namespace Altevex.Infrastructure.LocalData.Storage
{
    /// <summary>
    /// EF context for the local SQLite store; its model is configured by convention, except for the
    /// software function each assignment owns.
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

        /// <summary>
        /// Maps to the SoftwareFunctions table by this property's name.
        /// </summary>
        public DbSet<SoftwareFunctionAssignment> SoftwareFunctions { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The function has no key of its own: it is owned by its assignment and stored in the
            // assignment's row, as the model snapshot records.
            modelBuilder.Entity<SoftwareFunctionAssignment>().OwnsOne(x => x.Function, f =>
            {
                f.Property(x => x.FunctionName);
                f.Property(x => x.SoftwareFunctionType);
            });
        }
    }
}
