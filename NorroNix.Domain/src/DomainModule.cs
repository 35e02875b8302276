/*
 * Registers the domain layer's message bus, command handlers and supporting services into a
 * Microsoft dependency-injection container through one extension method. Each command type is
 * bound to exactly one handler class through ICommandHandler of that command, and several handler
 * classes serve many command types each. Lifetimes are split so that the bus and a few stateful
 * services are singletons shared by every consumer, while handlers and most services are
 * transient. The method changes the passed collection in place and must run before the service
 * provider is built, since registrations added afterwards are not seen by that provider.
 */
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.CommandHandlers;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Commands.DataCap;
using NorroNix.Domain.Messaging.Commands.Feedback;
using NorroNix.Domain.Messaging.Commands.Referrals;
using NorroNix.Domain.Services;
using NorroNix.Domain.Services.Implementations;
using NorroNix.Domain.WinTrust;
using NorroNix.IPC.Client;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Domain;

/// <summary>
/// Static holder for the container extension, so callers can write services.AddAppDomain()
/// alongside other module registrations.
/// </summary>
public static class DomainModule
{
    /// <summary>
    /// Adds every registration to the given collection and returns that same instance, allowing
    /// further chained calls on the caller's side.
    /// </summary>
    public static IServiceCollection AddAppDomain(this IServiceCollection services)
    {
        // Messaging
        services.AddSingleton<IMessageBus, MessageBus>();
        
        // Command Handlers
        services.AddTransient<ICommandHandler<ConnectVpn>, ConnectionCommandHandler>();
        // One concrete handler class is registered under several closed interfaces, and each
        // registration is resolved on its own. With transient lifetime, resolving the ConnectVpn
        // and DisconnectVpn handlers yields two separate ConnectionCommandHandler objects, so no
        // per-instance state carries over between commands.
        services.AddTransient<ICommandHandler<DisconnectVpn>, ConnectionCommandHandler>();
        services.AddTransient<ICommandHandler<KillSwitchSettingChanged>, ConnectionCommandHandler>();
        
        services.AddTransient<ICommandHandler<CheckForUpdate>, UpdateCommandHandler>();
        services.AddTransient<ICommandHandler<InstallUpdate>, UpdateCommandHandler>();
        
        // A command type with no line in this list has no ICommandHandler registration in this
        // container, so each new command needs its own entry here.
        services.AddTransient<ICommandHandler<SendLinkingEmail>, UserAccountCommandHandler>();
        services.AddTransient<ICommandHandler<SignOutUser>, UserAccountCommandHandler>();
        services.AddTransient<ICommandHandler<UpgradeJwt>, UserAccountCommandHandler>();
        services.AddTransient<ICommandHandler<VerifyCodeCommand>, UserAccountCommandHandler>();
        services.AddTransient<ICommandHandler<UserSessionExpiredCommand>, UserAccountCommandHandler>();
        services.AddTransient<ICommandHandler<ApplicationUsageRestrictedCommand>, UserAccountCommandHandler>();
        
        services.AddTransient<ICommandHandler<FirstTimeActionCommand>, UserActionCommandHandler>();
        services.AddTransient<ICommandHandler<FirstConnectionActionCommand>, UserActionCommandHandler>();
        
        services.AddTransient<ICommandHandler<UserRedeemedCode>, RedeemCodeCommandHandler>();
        
        services.AddTransient<ICommandHandler<CheckForLaunchUriAction>, CheckForLaunchUriActionCommandHandler>();
        
        // Groups in this list need not be contiguous: this command joins the other connection
        // commands on the same handler class even though it is registered further down.
        services.AddTransient<ICommandHandler<ReconnectVpnCommand>, ConnectionCommandHandler>();
        
        services.AddTransient<ICommandHandler<UnlockPrivacyProDialogActionCommand>, UserActionCommandHandler>();
        
        services.AddTransient<ICommandHandler<VerifyBannerDisplayCommand>, PromotionsCommandHandler>();
        services.AddTransient<ICommandHandler<VerifySpecialDealCommand>, PromotionsCommandHandler>();
        services.AddTransient<ICommandHandler<UpgradeDialogBannerSeenCommand>, PromotionsCommandHandler>();
        
        services.AddTransient<ICommandHandler<DataBreachInfoAction>, UserActionCommandHandler>();
        services.AddTransient<ICommandHandler<ToggleFeedbackLabelCommand>, UserActionCommandHandler>();
        
        services.AddTransient<ICommandHandler<QuitApplicationCommand>, UserActionCommandHandler>();
        
        services.AddTransient<ICommandHandler<SendProtectMyDevicesLinkCommand>, UserAccountCommandHandler>();
        
        services.AddTransient<ICommandHandler<UserAddedBreachEmail>, BreachesCommandHandler>();
        services.AddTransient<ICommandHandler<ResolveBreach>, BreachesCommandHandler>();
        services.AddTransient<ICommandHandler<RemoveEmail>, BreachesCommandHandler>();
        services.AddTransient<ICommandHandler<GetBreachesCommand>, BreachesCommandHandler>();
        
        services.AddTransient<ICommandHandler<GetRemoteConfigurationCommand>, RemoteConfigCommandHandler>();
        
        services.AddTransient<ICommandHandler<GetDataCapLimitCommand>, DataCapCommandHandler>();
        
        services.AddTransient<ICommandHandler<GetPremiumOffersCommand>, OffersCommandHandler>();
        
        services.AddTransient<ICommandHandler<SendFeedbackCommand>, UserFeedbackCommandHandler>();
        services.AddTransient<ICommandHandler<SetFeedbackContactConsentCommand>, UserFeedbackCommandHandler>();
        services.AddTransient<ICommandHandler<SetProductResearchConsentGivenCommand>, UserFeedbackCommandHandler>();
        services.AddTransient<ICommandHandler<GetFeedbackConsentsCommand>, UserFeedbackCommandHandler>();
        
        // All six tracker commands map to one handler class, while the tracker checker it may work
        // with is registered further down as a singleton, so checker state can outlive any single
        // handler instance.
        services.AddTransient<ICommandHandler<GetTrackersCommand>, AtlasShieldCommandHandler>();
        services.AddTransient<ICommandHandler<ClearTrackersCommand>, AtlasShieldCommandHandler> ();
        services.AddTransient<ICommandHandler<StartAtlasShieldCheckerCommand>, AtlasShieldCommandHandler> ();
        services.AddTransient<ICommandHandler<StopAtlasShieldCheckerCommand>, AtlasShieldCommandHandler> ();
        services.AddTransient<ICommandHandler<ChangeAtlasShieldBlockingSettingCommand>, AtlasShieldCommandHandler> ();
        services.AddTransient<ICommandHandler<ChangeAtlasShieldEnabledSettingCommand>, AtlasShieldCommandHandler> ();
        
        // Each service type here appears only once, so no later line overrides an earlier binding;
        // registering the same interface twice would make a single resolve return the last one
        // added.
        services.AddTransient<ICommandHandler<InitializeServiceCommand>, ServiceInitializationCommandHandler>();
        
        services.AddTransient<ICommandHandler<RememberDialogShownUserChoiceCommand>, UserActionCommandHandler>();
        
        services.AddTransient<ICommandHandler<GetReferralStatsCommand>, ReferralsCommandHandler>(); 
        services.AddTransient<ICommandHandler<GetReferralShortLinkCommand>, ReferralsCommandHandler>(); 
        
        // Services
        services.AddTransient<IDateTimeProvider,DateTimeProvider>();
        // Transient services are created anew on every resolve; when a singleton depends on one of
        // them, that one instance lives as long as the singleton does.
        services.AddTransient<IVersionCompareService,VersionComparer>();
        services.AddTransient<IUpdateChecker,UpdateChecker>();
        // Settings are a singleton, so every consumer, transient or not, reads and writes the same
        // SettingsService instance.
        services.AddSingleton<ISettingsService,SettingsService>();
        services.AddTransient<IRegistryService,RegistryService>();
        services.AddTransient<IOsVersionProvider,OsVersionProvider>();
        services.AddTransient<IAppVersionProvider,AppVersionProvider>();
        services.AddTransient<IPowerShellService,PowerShellService>();
        services.AddTransient<IConnectionCounterService,ConnectionCounterService>();
        services.AddTransient<IConnectionBlockerService,ConnectionBlockerService>();
        services.AddTransient<ILimitedOfferCountService,LimitedOfferCountService>();
        services.AddTransient<IServerListChecker,ServerListChecker>();
        services.AddTransient<IPingService, PingService>();
        services.AddTransient<IVpnProfileService, VpnProfileService>();
        services.AddTransient<IDeviceProtectionService, DeviceProtectionService>();
        services.AddTransient<IVerificationService, VerificationService>();
        services.AddTransient<IKillSwitchService, KillSwitchService>();
        // Pipe client registrations come from a separate extension method, and their lifetimes are
        // set there rather than in this list.
        services.AddPipeClient();
        // The browser, data-cap and remote-configuration services are singletons, so any state
        // they keep is shared across all handlers for the life of the provider.
        services.AddSingleton<IBrowserService, BrowserService>();
        services.AddSingleton<IDataCapService, DataCapService>();
        services.AddSingleton<IRemoteConfigurationService, RemoteConfigurationService>();
        services.AddTransient<IRemoteConfigChecker, RemoteConfigChecker>();
        services.AddTransient<ICertificateStore, CertificateStore>();
        services.AddTransient<IUserFeedbackService, UserFeedbackService>();
        services.AddSingleton<IAtlasShieldTrackerChecker, AtlasShieldTrackerChecker>();
        
        // Returning the same collection that was passed in is the usual pattern for
        // IServiceCollection extension methods and allows fluent chaining.
        return services;
    }
}
