/*
 * Applies pending EF Core migrations at most once per process, however many migrator instances or
 * contexts call it.
 */
using Microsoft.EntityFrameworkCore;

namespace Altevex.Infrastructure.LocalData.Storage.EfCore
{
    /// <summary>
    /// Utility class for running migrations while avoiding multiple concurrent migrations
    /// In compliance with https://docs.microsoft.com/en-us/ef/core/managing-schemas/migrations/applying
    /// </summary>
    public class DbContextMigrator
    {
        /// <summary>
        /// Static, so the flag is shared by every instance in the process.
        /// </summary>
        private static bool _databaseMigrated = false;
        private static readonly object _lock = new object();

        public T RunMigrations<T>(T context) where T : DbContext
        {
            if (_databaseMigrated)
            {
                return context;
            }

            lock (_lock)
            {
                // Checked again inside the lock because another thread may have finished migrating
                // while this one waited.
                if (_databaseMigrated)
                {
                    return context;
                }

                context?.Database?.Migrate();
                _databaseMigrated = true;
            }
            return context;
        }
    }
}
