/*
 * Builds a SQLite-backed DeviceConfigStorageContext whose connection string points to service.db
 * in the Altevex/Data folder under common application data.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using System;
using System.IO;

namespace Altevex.BackgroundProcess.LocalData
{
    /// <summary>
    /// Used by design-time EF tooling; the database lives at
    /// CommonApplicationData/Altevex/Data/service.db.
    /// </summary>
    public class DeviceConfigurationStorageContextFactory : IDesignTimeDbContextFactory<DeviceConfigStorageContext>
    {
        /// <summary>
        /// The args array is not read.
        /// </summary>
        public DeviceConfigStorageContext CreateDbContext(string[] args)
        {
            var optionsBuilder = new DbContextOptionsBuilder<DeviceConfigStorageContext>();

            var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Altevex", "Data");
            // SQLite can create the database file but not missing parent folders, so the folder is
            // created first. CreateDirectory does nothing if it already exists.
            System.IO.Directory.CreateDirectory(directory);

            var connnectionString = $"Data Source={Path.Combine(directory, "service.db")}";
            optionsBuilder.UseSqlite(connnectionString);

            return new DeviceConfigStorageContext(optionsBuilder.Options);

        }
    }
}
