/*
 * Registers the desktop client's view models, views and UI services in a
 * Microsoft.Extensions.DependencyInjection service collection through one extension method, which
 * returns the same collection. Most main-screen and dialog view models are singletons, so every
 * consumer resolved from the same provider shares one instance and its state. The premium-content,
 * confirmation, pause, message and info view models are transient, so each resolution gets a fresh
 * one. Views are registered by concrete class, all as singletons. Nothing is resolved here; the
 * registrations take effect only once a provider is built from the collection.
 */
using NorroNix.Dispatcher;
using NorroNix.Domain.Services;
using NorroNix.Navigation;
using NorroNix.Services;
using NorroNix.ViewModels;
using NorroNix.ViewModels.AtlasShield;
using NorroNix.ViewModels.Contracts;
using NorroNix.ViewModels.Contracts.AtlasShield;
using NorroNix.ViewModels.Contracts.DataBreachContracts;
using NorroNix.ViewModels.Contracts.Referral;
using NorroNix.ViewModels.Controls;
using NorroNix.ViewModels.DataBreach;
using NorroNix.ViewModels.Referral;
using NorroNix.Views;
using NorroNix.Views.AtlasShield;
using NorroNix.Views.DataBreach;
using NorroNix.Views.QuickConnectPopup;
using NorroNix.Views.Settings;
using NorroNix.WindowsProcessor;
using Microsoft.Extensions.DependencyInjection;
using MvvmDialogs;
using Notifications.Wpf.Core;

namespace NorroNix;

public static class UiModule
{
    /// <summary>
    /// Must be called on the service collection before the provider is built. If the same interface
    /// is registered again elsewhere, another descriptor is added, and a single-service resolution
    /// then returns the last one registered.
    /// </summary>
    public static IServiceCollection AddUiModule(this IServiceCollection services)
    {

        services.AddSingleton<IMainViewModel, MainViewModel>();
        services.AddSingleton<IFreeHomeViewModel, FreeHomeViewModel>();
        services.AddSingleton<IPremiumHomeViewModel, PremiumHomeViewModel>();
        services.AddSingleton<ISettingsViewModel, SettingsViewModel>();
        services.AddSingleton<IAccountViewModel, AccountViewModel>();
        services.AddSingleton<ISupportViewModel, SupportViewModel>();
        services.AddSingleton<IAssistantViewModel, AssistantViewModel>();
        services.AddSingleton<IDataBreachEmailsListViewModel, DataBreachEmailsListViewModel>();
        services.AddSingleton<IDataBreachViewModel, DataBreachViewModel>();
        services.AddSingleton<IWindowMinimizeCloseViewModel, WindowMinimizeCloseControlModel>();
        services.AddSingleton<IQuickConnectPauseToggleViewModel, QuickConnectPauseToggleViewModel>();
        services.AddSingleton<IQuickConnectWindowMinimizeCloseViewModel, QuickConnectWindowMinimizeCloseControlModel>();
        // Requests for ITrayLoginViewModel are served by QuickConnectLoginViewModel.
        services.AddSingleton<ITrayLoginViewModel, QuickConnectLoginViewModel>();
        services.AddSingleton<IReferralViewModel, ReferralViewModel>();
        services.AddSingleton<IProtectMyDevicesViewModel, ProtectMyDevicesViewModel>();
        services.AddSingleton<IFeedbackViewModel, FeedbackViewModel>();
        services.AddSingleton<IAtlasShieldViewModel, AtlasShieldViewModel>();


        services.AddSingleton<IUpgradeDialogViewModel, UpgradeDialogViewModel>();
        services.AddSingleton<ILoginDialogViewModel, LoginDialogViewModel>();
        services.AddSingleton<ISignOutDialogViewModel, SignOutDialogViewModel>();
        services.AddSingleton<IRedeemCodeDialogViewModel, RedeemCodeDialogViewModel>();
        services.AddSingleton<IOutOfDataDialogViewModel, OutOfDataDialogViewModel>();
        services.AddSingleton<IAddBreachesEmailDialogViewModel, AddBreachesEmailDialogViewModel>();

        // Transient registrations give a new instance on each resolution. A singleton that takes
        // one of these in its constructor still keeps the single instance it received when it was
        // created.
        services.AddTransient<IPremiumContentDialogViewModel, PremiumContentDialogViewModel>();
        services.AddTransient<IConfirmationDialogViewModel, ConfirmationDialogViewModel>();
        services.AddTransient<IPauseDialogViewModel, PauseDialogViewModel>();

        services.AddTransient<IMessageDialogViewModel, MessageDialogViewModel>();
        services.AddTransient<IDataBreachInfoViewModel, DataBreachInfoViewModel>();
        services.AddTransient<IAtlasShieldInfoViewModel, AtlasShieldInfoViewModel>();

        // Views are resolved by their concrete type, so each class is its own service key. As
        // singletons, each is constructed once per provider, on first request.
        services.AddSingleton<MainView>();
        services.AddSingleton<HomeView>();
        services.AddSingleton<SettingsView>();
        services.AddSingleton<SupportView>();

        services.AddSingleton<UpgradeDialog>();
        services.AddSingleton<AccountView>();
        services.AddSingleton<MessageDialog>();
        services.AddSingleton<LoginView>();
        services.AddSingleton<RedeemCodeDialog>();
        services.AddSingleton<SignOutDialog>();
        services.AddSingleton<AssistantView>();
        // PremiumContentDialog and ConfirmationDialog are single instances, even though their view
        // models above are transient.
        services.AddSingleton<PremiumContentDialog>();
        services.AddSingleton<ConfirmationDialog>();
        services.AddSingleton<OutOfDataDialog>();
        services.AddSingleton<AddBreachesEmailDialog>();
        services.AddSingleton<DataBreachEmailsListView>();
        services.AddSingleton<DataBreachView>();
        services.AddSingleton<WindowMinimizeClose>();
        services.AddSingleton<PauseDialog>();
        services.AddSingleton<ProtectMyDevicesView>();

        services.AddSingleton<QuickConnectPremiumPopUpView>();
        services.AddSingleton<QuickConnectFreePopupView>();
        services.AddSingleton<QuickConnectLoginView>();
        services.AddSingleton<DataBreachInfo>();
        services.AddSingleton<AtlasShieldView>();
        services.AddSingleton<AtlasShieldInfo>();

        services.AddTransient<IViewModelLocator, ViewModelLocator>();

        // The dispatcher wrapper, the busy-state service and the power-management service are
        // singletons shared by all consumers; the other services in this block are transient.
        services.AddSingleton<IDispatcher, DispatcherWrapper>();
        services.AddSingleton<IBusyStateService, BusyStateService>();
        services.AddTransient<IDialogService, DialogService>();
        services.AddTransient<INotificationManager, NotificationManager>();
        services.AddTransient<IDialogServiceDecorator, DialogServiceDecorator>();
        services.AddTransient<IToastContentBuilder, ToastContentBuilderWrapper>();
        services.AddTransient<IActiveTimeUpdateService, ActiveTimeUpdateService>();
        services.AddTransient<ILocalizationService, LocalizationService>();
        services.AddTransient<IAppAppearanceService, AppAppearanceService>();
        services.AddTransient<IPauseTimerService, PauseTimerService>();
        services.AddSingleton<IPowerManagementService, PowerManagementService>();

        // Returning the collection lets callers chain further Add calls.
        return services;
    }
}
