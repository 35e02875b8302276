/*
 * Builds a NorroNixDbContext for the Entity Framework design-time tools, pointing SQLite at the
 * file path from DatabaseContext and placing migrations in the NorroNix.Persistence assembly; args
 * is not read.
 */
using NorroNix.Persistence.Resources;
using NorroNix.Persistence.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace NorroNix.Persistence;

internal class NorroNixDbContextFactory : IDesignTimeDbContextFactory<NorroNixDbContext>
{
    public NorroNixDbContext CreateDbContext(string[] args)
    {
        var optionsBuilder = new DbContextOptionsBuilder<NorroNixDbContext>();
        var filePath = DatabaseContext.GetFilePath();

        optionsBuilder.UseSqlite($"Data Source={filePath}", x => x.MigrationsAssembly("NorroNix.Persistence"));

        return new NorroNixDbContext(optionsBuilder.Options);
    }
}
