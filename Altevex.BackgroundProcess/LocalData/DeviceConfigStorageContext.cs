/*
 * EF Core context with three tables: cached device configurations, device profiles and macro
 * records. The model adds rules: a profile row needs a PID, profile ids are unique, macro names
 * are unique, and each device has at most one current profile.
 */
using Microsoft.EntityFrameworkCore;
using Altevex.BackgroundProcess.KeyAssignment.Macros;
using Altevex.BackgroundProcess.LocalData.Entities;

namespace Altevex.BackgroundProcess.LocalData
{
    public class DeviceConfigStorageContext : DbContext
    {
        public DeviceConfigStorageContext(DbContextOptions<DeviceConfigStorageContext> options) : base(options)
        {
        }

        public DbSet<DeviceConfigurationCache> StoredDeviceConfiguration { get; set; }
        public DbSet<ConfigurationProfileRecord> DeviceProfiles { get; set; }

        public DbSet<MacroDBRecord> MacroRecords { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<ConfigurationProfileRecord>(b =>
            {
                b.Property(r => r.DevicePid).IsRequired();
                b.HasIndex(r => r.ProfileId).IsUnique();
                // The filter limits this unique index to rows whose IsCurrentProfile is true. A
                // device can have any number of non-current profiles, but a second current one
                // breaks the index.
                b.HasIndex(r => new
                {
                    r.DevicePid,
                    r.IsCurrentProfile
                }).IsUnique().HasFilter($"[{nameof(ConfigurationProfileRecord.IsCurrentProfile)}] is {true}");
            });

            modelBuilder.Entity<MacroDBRecord>(b =>
            {
                b.HasIndex(r => r.Name).IsUnique();
            });

            base.OnModelCreating(modelBuilder);
        }

    }
}
