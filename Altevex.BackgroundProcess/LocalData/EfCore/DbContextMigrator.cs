/*
 * Applies pending EF Core migrations once per process. A static flag, checked before the static
 * lock and again inside it, makes later calls for any context type return the context untouched.
 */
using Microsoft.EntityFrameworkCore;

namespace Altevex.BackgroundProcess.LocalData.EfCore
{
    public class DbContextMigrator
    {
        private static readonly object _lock = new object();
        private static bool _databaseMigrated;

        public T RunMigrations<T>(T context) where T : DbContext
        {
            if (_databaseMigrated)
            {
                return context;
            }

            lock (_lock)
            {
                if (_databaseMigrated)
                {
                    return context;
                }

                context?.Database?.Migrate();
                // Set only after Migrate returns, so a migration that throws is attempted again on
                // the next call.
                _databaseMigrated = true;
                return context;
            } 
        }
    }
}
