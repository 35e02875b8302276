/*
 * Registers the persistence layer with the dependency container: one singleton generic repository
 * per stored type, a SQLite NorroNixDbContext, and the transient services built on those
 * repositories. The database file path is read once, when AddPersistence runs, and fixed into the
 * context options. CreateDatabaseSchema resolves a context from the provider, so it needs a
 * provider built from a collection that AddPersistence has already filled.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;
using NorroNix.Persistence.Dto;
using NorroNix.Persistence.Resources;
using NorroNix.Persistence.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Persistence;

public static class PersistenceModule
{
    public static IServiceCollection AddPersistence(this IServiceCollection services)
    {
        // Repositories are singletons, so each one lives as long as the container and is shared by
        // every service that asks for it.
        services.AddSingleton<IRepository<PreviousConnection>, Repository<PreviousConnection>>();
        services.AddSingleton<IRepository<AccountAuthorizationDetails>, Repository<AccountAuthorizationDetails>>();
        services.AddSingleton<IRepository<Consent>, Repository<Consent>>();
        services.AddSingleton<IRepository<OneTimeAction>, Repository<OneTimeAction>>();
        services.AddSingleton<IRepository<CustomData>, Repository<CustomData>>();
        services.AddSingleton<IRepository<Trackers>, Repository<Trackers>>();
        services.AddSingleton<IRepository<CustomServerDto>, Repository<CustomServerDto>>();
        services.AddSingleton<IRepository<UserDetails>, Repository<UserDetails>>();
        services.AddSingleton<IRepository<ServerDto>, Repository<ServerDto>>();

        var dbFilePath = DatabaseContext.GetFilePath();
        // The context is transient and its options singleton, so each resolution gets a new
        // context over the same configuration; SQL command executing and executed events are
        // logged at Debug level.
        services.AddDbContext<NorroNixDbContext>(context =>
            context.UseSqlite($"Data Source={dbFilePath}").ConfigureWarnings(c => c.Log(
                (Microsoft.EntityFrameworkCore.Diagnostics.RelationalEventId.CommandExecuting,
                    Microsoft.Extensions.Logging.LogLevel.Debug),
                (Microsoft.EntityFrameworkCore.Diagnostics.RelationalEventId.CommandExecuted,
                    Microsoft.Extensions.Logging.LogLevel.Debug))),
            contextLifetime: ServiceLifetime.Transient, optionsLifetime: ServiceLifetime.Singleton);

        // Services are transient, so each consumer gets a new instance, but all of them share the
        // singleton repositories.
        services.AddTransient<IPreviousConnectionsService, PreviousConnectionsService>();
        services.AddTransient<IConsentSettingsService, ConsentSettingsService>();
        services.AddTransient<IOneTimeActionService, OneTimeActionService>();
        services.AddTransient<ICustomDataService, CustomDataService>();
        services.AddTransient<IServerListService, ServerListService>();

        return services;
    }

    /// <summary>
    /// Creates the database and its tables when they do not exist yet; the program calls this once
    /// at start.
    /// </summary>
    public static void CreateDatabaseSchema(this IServiceProvider serviceProvider)
    {
        using var context = serviceProvider.GetRequiredService<NorroNixDbContext>();
        // EnsureCreated builds the schema from the current model only when the database is absent;
        // it runs no migrations and leaves an existing schema untouched.
        context.Database.EnsureCreated();
    }
}
