/*
 * Lets EF Core design-time tools build a LocalProfilesContext on SQLite when creating migrations,
 * without the application's own startup.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace Altevex.Infrastructure.LocalData.Storage
{
    /// <summary>
    /// Used in Design time for creating new migrations.
    /// </summary>
    public class LocalProfilesContextFactory : IDesignTimeDbContextFactory<LocalProfilesContext>
    {
        /// <inheritdoc />
        public LocalProfilesContext CreateDbContext(string[] args)
        {
            var optionsBuilder = new DbContextOptionsBuilder<LocalProfilesContext>();
            // The relative file name resolves against the tool's working directory.
            optionsBuilder.UseSqlite("Data Source=localprofiles.db");

            return new LocalProfilesContext(optionsBuilder.Options);
        }
    }
}
