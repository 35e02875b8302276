using Microsoft.Extensions.DependencyInjection;
using Microsoft.AppCenter.Crashes;
using NorroNix.Analytics;
using NorroNix.Analytics.AppCenter.Services.Contracts;
using NorroNix.Authorization;
using NorroNix.Breaches;
using NorroNix.Connections;
using NorroNix.Connections.Data;
using NorroNix.Domain;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Base;
using NorroNix.Domain.Services;
using NorroNix.Http;
using NorroNix.NetworkAdapter;
using NorroNix.Persistence;
using NorroNix.Promotions;
using NorroNix.Shield;
using NorroNix.UpgradeService;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorroNix.Tests;

/// <summary>
/// Builds the services as the program joins them, over a fresh application-data folder unless the
/// folder of an earlier run is passed. Only the OS-facing interfaces are replaced.
/// </summary>
internal static class TestApp
{
    public static ServiceProvider Create(Action<IServiceCollection> replace = null, string dataFolder = null)
    {
        // ApplicationData is read from XDG_CONFIG_HOME on Linux.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dataFolder ?? NewDataFolder());
        var services = new ServiceCollection().AddLogging()
            .AddAppDomain()
            .AddPersistence()
            .AddAtlasDataServices()
            .AddAnalytics()
            .AddAtlasHttpMessageHandler()
            .AddBreachesModule()
            .AddPromotionsModule()
            .AddUpgradeServiceModule()
            .AddNetworkAdapterModule()
            .AddShield();
        // The backend stand-in brings ASP.NET Core's AddAuthorization and AddConnections into scope as well.
        AuthorizationModule.AddAuthorization(services);
        ConnectionsModule.AddConnections(services);
        services.AddSingleton<IRegistryService, MemoryRegistry>();
        services.AddSingleton<ILogRetrievalService, NoEventLog>();
        replace?.Invoke(services);

        var provider = services.BuildServiceProvider();
        provider.CreateDatabaseSchema();
        return provider;
    }

    public static string NewDataFolder() => Directory.CreateTempSubdirectory("norronix-").FullName;

    public static T Get<T>(this IServiceProvider provider) where T : notnull => provider.GetRequiredService<T>();

    public static IMessageBus Bus(this IServiceProvider provider) => provider.Get<IMessageBus>();

    /// <summary>
    /// Subscribes a recorder of T on the provider's bus.
    /// </summary>
    public static Recorder<T> Record<T>(this IServiceProvider provider) where T : IMessage
    {
        var recorder = new Recorder<T>();
        provider.Bus().Subscribe(recorder);
        return recorder;
    }
}

/// <summary>
/// Keeps every message of one type that the bus publishes.
/// </summary>
internal class Recorder<T> : IMessageHandler<T> where T : IMessage
{
    private readonly TaskCompletionSource<T> _first = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public List<T> Messages { get; } = new();

    public Task HandleAsync(T message)
    {
        Messages.Add(message);
        _first.TrySetResult(message);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The first message, waiting for it up to the timeout.
    /// </summary>
    public Task<T> First(int timeoutMs = 10000) => _first.Task.WaitAsync(TimeSpan.FromMilliseconds(timeoutMs));
}

/// <summary>
/// The registry is the Windows host; tests keep its values in memory.
/// </summary>
internal class MemoryRegistry : IRegistryService
{
    private readonly Dictionary<string, object> _values = new();

    public void DeleteValue(string path, string name) => _values.Remove(path + name);

    public object GetLocalMachineValue(string path, string name) => _values.GetValueOrDefault(path + name);

    public object GetValue(string path, string name) => _values.GetValueOrDefault(path + name);

    public void SetValue(string path, string name, object value) => _values[path + name] = value;
}

/// <summary>
/// The Windows event log is the host too: a crash report gets an empty application log and no events.
/// </summary>
internal class NoEventLog : ILogRetrievalService
{
    public Task<ErrorAttachmentLog> GetApplicationLogAsync() => Task.FromResult(ErrorAttachmentLog.AttachmentWithText(string.Empty, "log.txt"));

    public ErrorAttachmentLog GetEventViewerLog() => null;
}
