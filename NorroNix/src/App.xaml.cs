/*
 * Starts the WPF application in one of two modes: as the tunnel-service process, or as the single
 * interactive instance. The interactive path builds the dependency container and creates the
 * database schema. It then applies language and theme, shows the main window and initializes its
 * view model. Last, it passes the first argument on to be checked as a launch URI.
 */
using System;
using System.Windows;
using NorroNix.Analytics;
using NorroNix.Authorization;
using NorroNix.Breaches;
using NorroNix.Connections;
using NorroNix.Connections.Data;
using NorroNix.Connections.Electra.Services.Contracts;
using NorroNix.Domain;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Http;
using NorroNix.NetworkAdapter;
using NorroNix.Persistence;
using NorroNix.Promotions;
using NorroNix.Services;
using NorroNix.Shield;
using NorroNix.UpgradeService;
using NorroNix.ViewModels.Contracts;
using NorroNix.Views;
using NorroNix.WindowsProcessor;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix;

public partial class App : Application
{
    /// <summary>
    /// Set only on the interactive path; the tunnel-service process builds its own container and
    /// never sets this.
    /// </summary>
    public static IServiceProvider ServiceProvider { get; private set; }

    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // The worker registers the WireGuard tunnel service as
        // `NorroNix.exe NorroNixElectra "<conf>" <pid>`; that process runs the tunnel and nothing else.
        if (e.Args.Length > 1 && e.Args[0] == EntryNames.ElectraService)
        {
            // e.Args[1] is the configuration argument, and the process shuts down once Run
            // completes.
            await BuildServiceProvider().GetRequiredService<IWireGuardService>().Run(e.Args[1]);
            Shutdown();
            return;
        }

        // A second start hands its launch URI to the running instance and exits.
        if (!new ApplicationProxy().CreateOrInvoke(e.Args))
        {
            Shutdown();
            return;
        }

        ServiceProvider = BuildServiceProvider();
        // The schema is created right after the container is built, ahead of every later startup
        // step.
        ServiceProvider.CreateDatabaseSchema();

        await ServiceProvider.GetRequiredService<ILocalizationService>().SetApplicationLanguage();
        ServiceProvider.GetRequiredService<IAppAppearanceService>().ApplyTheme();

        var mainView = ServiceProvider.GetRequiredService<MainView>();
        var mainViewModel = ServiceProvider.GetRequiredService<IMainViewModel>();
        mainView.DataContext = mainViewModel;
        // Assigning MainWindow before Show makes this the application's main window.
        MainWindow = mainView;
        mainView.Show();
        // Initialize runs after Show, so the window is already visible while the view model loads.
        await mainViewModel.Initialize();

        if (e.Args.Length > 0)
        {
            // Only the instance that starts the UI reaches this point; its first argument is
            // checked as a launch URI once the UI is ready.
            await ServiceProvider.GetRequiredService<IMessageBus>().HandleAsync(new CheckForLaunchUriAction(e.Args[0]));
        }
    }

    /// <summary>
    /// Each call builds a new container, so the two startup paths share no instances.
    /// </summary>
    private static IServiceProvider BuildServiceProvider() => new ServiceCollection()
        .AddLogging()
        .AddAppDomain()
        .AddPersistence()
        .AddConnections()
        .AddAtlasDataServices()
        .AddAnalytics()
        .AddAuthorization()
        .AddAtlasHttpMessageHandler()
        .AddBreachesModule()
        .AddPromotionsModule()
        .AddUpgradeServiceModule()
        .AddNetworkAdapterModule()
        .AddShield()
        .AddUiModule()
        .BuildServiceProvider();
}
