/*
 * Entity Framework Core context for the application's database, with one DbSet per persisted type
 * and their keys set in OnModelCreating. The provider and other options come in through the
 * constructor; OnConfiguring only changes how command errors are logged.
 */
using NorroNix.Domain.Dto;
using NorroNix.Persistence.Dto;
using Microsoft.EntityFrameworkCore;

namespace NorroNix.Persistence.Sqlite;

public class NorroNixDbContext : DbContext
{
    public NorroNixDbContext(DbContextOptions<NorroNixDbContext> options)
        : base(options)
    {
    }

    public DbSet<AccountAuthorizationDetails> AccountAuthorizationDetailsDbSet { get; set; }

    public DbSet<Consent> ConsentsDbSet { get; set; }

    public DbSet<CustomData> CustomDataDbSet { get; set; }

    /// <summary>
    /// Its key is not configured in OnModelCreating, so EF Core's naming conventions decide it.
    /// </summary>
    public DbSet<CustomServerDto> CustomServersDbSet { get; set; }
    
    public DbSet<OneTimeAction> OneTimeActionDbSet { get; set; }

    public DbSet<PreviousConnection> PreviousConnectionsDbSet { get; set; }

    public DbSet<ServerDto> ServersDbSet { get; set; }

    public DbSet<Trackers> TrackersDbSet { get; set; }

    public DbSet<UserDetails> UserDetailsDbSet { get; set; }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        // Failed SQL commands are logged at Information level instead of their default Error
        // level, so they do not appear as errors in the logs.
        optionsBuilder.ConfigureWarnings(c =>
            c.Log((Microsoft.EntityFrameworkCore.Diagnostics.RelationalEventId.CommandError,
                Microsoft.Extensions.Logging.LogLevel.Information)));
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Keys are named with nameof, so a renamed key property keeps its mapping.
        // PreviousConnection has a composite key of ServerId and GroupType, which allows one row
        // per server and group type pair, and the second PreviousConnection call adds an index on
        // those same columns to that entity.
        modelBuilder
            .Entity<AccountAuthorizationDetails>(eb => { eb.HasKey(nameof(AccountAuthorizationDetails.Guid)); })
            .Entity<PreviousConnection>(eb => { eb.HasKey(pc => new { pc.ServerId, pc.GroupType }); })
            .Entity<Consent>(eb => { eb.HasKey(nameof(Consent.Id)); })
            .Entity<Trackers>(eb => { eb.HasKey(nameof(Trackers.Id)); })
            .Entity<OneTimeAction>(eb => { eb.HasKey(nameof(OneTimeAction.Id)); })
            .Entity<CustomData>(eb => { eb.HasKey(nameof(CustomData.Id)); })
            .Entity<UserDetails>(eb => { eb.HasKey(nameof(UserDetails.Id)); })
            .Entity<ServerDto>(eb => { eb.HasKey(nameof(ServerDto.Id)); })
            .Entity<PreviousConnection>(s => s.HasIndex(e => new { e.ServerId, e.GroupType }));
    }
}
