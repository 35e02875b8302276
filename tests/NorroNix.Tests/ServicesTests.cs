/*
 * Each test builds an app whose connection manager and local network service are one FakeHost, and
 * mostly signs a fresh account in through SignedIn. SignedIn issues a JWT on BackendStandIn,
 * upgrades it and clears the cached user details. Backend state that no command can set, such as
 * breaches, promo codes, premium status, expired sessions, trackers and the latest version, is
 * changed directly on BackendStandIn. Commands then go through the bus and the recorded messages
 * are checked.
 */
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using NorroNix.Backend;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Commands.DataCap;
using NorroNix.Domain.Messaging.Commands.Feedback;
using NorroNix.Domain.Messaging.Commands.Referrals;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Messaging.Messages.DataCap;
using NorroNix.Domain.Messaging.Messages.Referrals;
using NorroNix.Domain.Messaging.Messages.UserFeedback;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;
using AppCenterEvents = Microsoft.AppCenter.Analytics.Analytics;

namespace NorroNix.Tests;

/// <summary>
/// The jobs that call the backend (breaches, promotions, remote configuration, data cap, feedback,
/// device link, shield, updates, analytics), each against the stand-in with a fresh account.
/// </summary>
public class ServicesTests
{
    [Fact]
    public async Task Breach_monitor_adds_lists_resolves_and_removes()
    {
        var (app, backend, email) = await SignedIn();
        var bus = app.Bus();
        var added = app.Record<BreachEmailAdded>();
        var failed = app.Record<FailedToAddBreachEmail>();
        // Adding the same email twice yields one BreachEmailAdded and one FailedToAddBreachEmail.
        await bus.HandleAsync(new UserAddedBreachEmail(email));
        await bus.HandleAsync(new UserAddedBreachEmail(email));
        Assert.Single(added.Messages);
        Assert.Single(failed.Messages);
        Assert.Equal("Email is already monitored.", (await app.Get<IBreachesService>().SetEmailAsync(email)).Error);

        // The breach is added on the backend after the email is monitored, so the next listing has
        // one watched email with one breach.
        backend.AddBreach(email, "Acme Shop", "email", "password");
        var listed = app.Record<GetBreachesSuccessMessage>();
        await bus.HandleAsync(new GetBreachesCommand());
        var watched = Assert.Single(listed.Messages).Breaches.Single();
        var breach = Assert.Single(watched.Breaches);
        // DataClasses are joined with commas to compare them as one value, in the order they were
        // added.
        Assert.Equal(("Acme Shop", "email,password", false), (breach.Title, string.Join(",", breach.DataClasses), breach.Resolved));

        var resolved = app.Record<BreachResolved>();
        await bus.HandleAsync(new ResolveBreach(breach.Id));
        Assert.Single(resolved.Messages);
        await bus.HandleAsync(new GetBreachesCommand());
        // The second listing is Messages[1] and shows the breach as resolved.
        Assert.True(listed.Messages[1].Breaches.Single().Breaches.Single().Resolved);

        var removed = app.Record<EmailRemovedMessage>();
        // Removal is by the watched email's id, not by the breach id.
        await bus.HandleAsync(new RemoveEmail(watched.EmailId));
        Assert.Single(removed.Messages);
    }

    [Fact]
    public async Task Breach_commands_without_a_session_publish_their_failure()
    {
        // No JWT is upgraded here, so each breach command runs without a session.
        using var app = TestApp.Create(Host(new FakeHost()));
        var addFailed = app.Record<FailedToAddBreachEmail>();
        var resolveFailed = app.Record<FailedToResolveBreach>();
        var removeFailed = app.Record<FailedToRemoveEmail>();
        await app.Bus().HandleAsync(new UserAddedBreachEmail("someone@example.com"));
        await app.Bus().HandleAsync(new ResolveBreach(1));
        await app.Bus().HandleAsync(new RemoveEmail(1));
        // Each of the three commands publishes exactly one failure, of whichever type, for a total
        // of 3.
        Assert.Equal(3, addFailed.Messages.Count + resolveFailed.Messages.Count + removeFailed.Messages.Count);
    }

    [Fact]
    public async Task Referral_stats_and_a_short_link_kept_for_the_next_call()
    {
        var (app, _, _) = await SignedIn();
        var stats = app.Record<ReferralStatsSuccessMessage>();
        await app.Bus().HandleAsync(new GetReferralStatsCommand());
        // A fresh account has no accepted invitations.
        Assert.Equal(0, Assert.Single(stats.Messages).ReferralStats.AcceptedInvitations);

        var links = app.Record<ReferralShortLinkSuccessMessage>();
        await app.Bus().HandleAsync(new GetReferralShortLinkCommand());
        var link = Assert.Single(links.Messages).ShortLink;
        Assert.StartsWith("https://go.vendor.example/", link);
        // The link is stored under CustomDataName.ReferralLink.
        Assert.Equal(link, await app.Get<ICustomDataService>().GetAsync<string>(CustomDataName.ReferralLink));
        await app.Bus().HandleAsync(new GetReferralShortLinkCommand());
        // The second request returns the same link as the first.
        Assert.Equal(link, links.Messages[1].ShortLink);
    }

    [Fact]
    public async Task Redeeming_a_registered_code_makes_the_account_premium()
    {
        var (app, backend, _) = await SignedIn();
        // A per-run unique code: "NX" plus the first 8 hex digits of a Guid, for example
        // NX1a2b3c4d.
        var code = "NX" + Guid.NewGuid().ToString("N")[..8];
        backend.AddPromoCode(code);
        var verified = app.Record<RedeemCodeVerified>();
        var refused = app.Record<RedeemCodeVerificationFailed>();
        // An unknown code is refused before the registered one is tried.
        await app.Bus().HandleAsync(new UserRedeemedCode { PromoCode = "UNKNOWN1" });
        Assert.Single(refused.Messages);
        await app.Bus().HandleAsync(new UserRedeemedCode { PromoCode = code });
        Assert.Single(verified.Messages);
        // A verified code upgrades the account's group to Premium.
        Assert.Equal(UserGroupType.Premium, (await app.Get<IUserDetailsQueryService>().GetUserDetailsAsync())!.GroupType);
    }

    [Fact]
    public async Task Premium_offers_come_from_the_plans()
    {
        using var app = TestApp.Create();
        // No sign-in here: premium offers are fetched without an account.
        BackendStandIn.Start();
        var offers = app.Record<GetPremiumOffersSuccessMessage>();
        await app.Bus().HandleAsync(new GetPremiumOffersCommand());
        var monthly = Assert.Single(offers.Messages).PremiumOffers.First();
        // The first offer is the monthly one; P1M is the ISO 8601 duration for one month.
        Assert.Equal((12.99, "USD", "P1M"), (monthly.Price, monthly.Currency, monthly.SubscriptionPeriod));
    }

    [Fact]
    public async Task Remote_configuration_gives_a_free_user_the_data_cap_and_a_premium_user_none()
    {
        var (app, backend, email) = await SignedIn();
        var caps = app.Record<DataCapLimitMessage>();
        await app.Bus().HandleAsync(new GetRemoteConfigurationCommand());
        await app.Bus().HandleAsync(new GetDataCapLimitCommand());
        // The remote configuration and the data cap command each publish the free user's limit of
        // 10240.
        Assert.Equal([10240, 10240], caps.Messages.Select(m => m.DataCapLimit));

        backend.MakePremium(email);
        // The cache is cleared so that the premium group is read from the backend.
        await app.Get<IUserDetailsQueryService>().InvalidateCache();
        await app.Bus().HandleAsync(new GetRemoteConfigurationCommand());
        // Still 2 messages: for a premium user the remote configuration publishes no data cap.
        Assert.Equal(2, caps.Messages.Count);
    }

    [Fact]
    public async Task Deal_banner_shows_to_a_free_user_in_the_sale_window_and_none_to_premium()
    {
        // SaleClock fixes Now inside the deal handler's sale window.
        var (app, backend, email) = await SignedIn(clock: new SaleClock());
        var banners = app.Record<ShowBannerMessage>();
        await app.Bus().HandleAsync(new VerifyBannerDisplayCommand());

        backend.MakePremium(email);
        await app.Get<IUserDetailsQueryService>().InvalidateCache();
        await app.Bus().HandleAsync(new VerifyBannerDisplayCommand());
        // The same check publishes BlackFriday for the free account and None once it is premium.
        Assert.Equal([DiscountBanner.BlackFriday, DiscountBanner.None], banners.Messages.Select(m => m.ActiveBanner));
    }

    [Fact]
    public async Task Data_cap_counts_while_connected_and_blocks_at_the_limit()
    {
        // host.Usage is what GetNetworkUsage returns, so the test sets the traffic the counter
        // sees.
        var host = new FakeHost();
        var (app, _, _) = await SignedIn(host);
        var used = app.Record<UsedDataMessage>();
        var reached = app.Record<DataLimitReached>();
        var dataCap = app.Get<IDataCapService>();
        var user = await app.Get<IUserDetailsQueryService>().GetUserDetailsAsync();
        // Nothing has been counted yet, so the connection is not blocked.
        Assert.False(await dataCap.ShouldConnectionBeBlockedAsync(user, default));

        await dataCap.StartCountingAsync(50);
        host.Usage = 300.7;
        // A usage of 300.7 is reported as 300, dropping the fraction.
        Assert.Equal(300, (await used.First()).UsedData);
        // Usage becomes 10540.7, past the limit of 10240, so DataLimitReached is expected next.
        host.Usage += 10240;
        await reached.First();
        // The stored total is 10540, again without the fraction.
        Assert.Equal(10540, await dataCap.GetUsedDataAsync());
        Assert.True(await dataCap.ShouldConnectionBeBlockedAsync(user, default));
    }

    [Fact]
    public async Task Feedback_is_sent_and_an_empty_one_refused()
    {
        var (app, _, _) = await SignedIn();
        var sent = app.Record<FeedbackSentSuccessfullyMessage>();
        var failed = app.Record<FailedToSendFeedbackMessage>();
        await app.Bus().HandleAsync(new SendFeedbackCommand(new UserFeedbackRequest { Feedback = "Fast servers." }));
        // Feedback of only whitespace is refused without counting as sent.
        await app.Bus().HandleAsync(new SendFeedbackCommand(new UserFeedbackRequest { Feedback = " " }));
        Assert.Single(sent.Messages);
        Assert.Single(failed.Messages);
    }

    [Fact]
    public async Task Protect_my_devices_link_is_sent_and_refused_for_an_ended_session()
    {
        var (app, backend, email) = await SignedIn();
        var sent = app.Record<ProtectDevicesLinkSentSuccessfullyMessage>();
        var failed = app.Record<ProtectDevicesLinkSendingFailedMessage>();
        await app.Bus().HandleAsync(new SendProtectMyDevicesLinkCommand());
        // Ending the session on the backend makes the second send fail.
        backend.ExpireSession(email);
        await app.Bus().HandleAsync(new SendProtectMyDevicesLinkCommand());
        Assert.Single(sent.Messages);
        Assert.Single(failed.Messages);
    }

    [Fact]
    public async Task Shield_reads_stores_publishes_and_clears_trackers()
    {
        // Connected is true, so the tracker requests treat the VPN as up.
        var host = new FakeHost { Connected = true };
        using var app = TestApp.Create(Host(host));
        var backend = BackendStandIn.Start();
        var domain = $"ads-{Guid.NewGuid():N}.example";
        // Three blocked trackers on a per-run unique domain, so other tests' trackers cannot
        // match.
        backend.AddTrackers(domain, 3, blocked: true);
        await app.Get<ISettingsService>().SetTrackerStatsUrl(BackendStandIn.TrackerStatsUrl);
        var enabled = app.Record<AtlasShieldEnabledSettingChangedMessage>();
        var blocking = app.Record<AtlasShieldBlockingSettingChangedMessage>();
        await app.Bus().HandleAsync(new ChangeAtlasShieldEnabledSettingCommand(true));
        await app.Bus().HandleAsync(new ChangeAtlasShieldBlockingSettingCommand(true));
        // Setting blocking to the same value again publishes nothing, so there is only one
        // blocking message.
        await app.Bus().HandleAsync(new ChangeAtlasShieldBlockingSettingCommand(true));
        Assert.True(Assert.Single(enabled.Messages).IsShieldEnabled && app.Get<ISettingsService>().IsAtlasShieldBlockingEnabled);
        Assert.Single(blocking.Messages);

        var current = app.Record<CurrentSessionTrackersReceivedMessage>();
        var stored = app.Record<TrackersReceivedMessage>();
        await app.Bus().HandleAsync(new GetTrackersCommand());
        // The current-session trackers carry the domain's count and its blocked flag.
        Assert.Contains(current.Messages.Single().Trackers, t => t.DomainName == domain && t.Count == 3 && t.IsBlocked);
        // Connected, with no new trackers from the session: the stored ones still go out.
        await app.Get<ISettingsService>().SetTrackerStatsUrl(BackendStandIn.TrackerStatsUrl + "/none");
        await app.Bus().HandleAsync(new GetTrackersCommand());
        // Messages[1] because the first GetTrackers also published stored trackers at index 0.
        Assert.Contains(stored.Messages[1].Trackers, t => t.DomainName == domain && t.Count == 3);
        host.Connected = false;
        await app.Bus().HandleAsync(new GetTrackersCommand());
        // Disconnected, the stored trackers are still published, now at index 2.
        Assert.Contains(stored.Messages[2].Trackers, t => t.DomainName == domain && t.Count == 3);

        // The checker started while connected stops even after the shield was turned off.
        var checker = app.Get<IAtlasShieldTrackerChecker>();
        // Reads the checker's private _timer by reflection: non-null means it is running. Renaming
        // that field makes this throw.
        bool Checking() => checker.GetType().GetField("_timer", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(checker) != null;
        await app.Bus().HandleAsync(new StartAtlasShieldCheckerCommand());
        Assert.True(Checking());
        await app.Bus().HandleAsync(new ChangeAtlasShieldEnabledSettingCommand(false));
        // The shield is off by now, yet stopping must still clear the timer.
        await app.Bus().HandleAsync(new StopAtlasShieldCheckerCommand());
        Assert.False(Checking());

        var cleared = app.Record<TrackersClearedMessage>();
        await app.Bus().HandleAsync(new ClearTrackersCommand());
        Assert.Single(cleared.Messages);
        // After clearing, no trackers are stored.
        Assert.Empty(await app.Get<IAtlasShieldService>().GetStoredTrackers());
    }

    [Fact]
    public async Task Updates_compare_versions_and_the_install_stops_at_the_signature_check()
    {
        using var app = TestApp.Create();
        var backend = BackendStandIn.Start();
        var running = app.Get<IAppVersionProvider>().Version;
        var newer = app.Record<VerifyAppUpdate>();
        var newest = app.Record<NewestVersionInstalled>();
        // The latest version equals the first three parts of the running version, so the check
        // reports the newest version as installed.
        backend.SetLatestVersion(running.ToString(3), []);
        await app.Bus().HandleAsync(new CheckForUpdate(true));
        Assert.Single(newest.Messages);

        // One build above the running version, for example 1.4.2 becomes 1.4.3.
        var latest = $"{running.Major}.{running.Minor}.{running.Build + 1}";
        // Sixteen random bytes as the installer, which the signature check must reject.
        var installer = Guid.NewGuid().ToByteArray();
        backend.SetLatestVersion(latest, installer);
        await app.Bus().HandleAsync(new CheckForUpdate(true));
        Assert.Equal(latest, Assert.Single(newer.Messages).AvailableVersion.LatestVersion);

        var unverified = app.Record<FailedToVerifyInstaller>();
        await app.Bus().HandleAsync(new InstallUpdate());
        Assert.Single(unverified.Messages);
        var file = newer.Messages[0].AvailableVersion.X64.FileName;
        // The installer is downloaded to the temp folder under the offer's file name before
        // verification fails, byte for byte.
        Assert.Equal(installer, await File.ReadAllBytesAsync(Path.Combine(Path.GetTempPath(), file)));
    }

    [Theory]
    [InlineData("1.4.3", true)]
    [InlineData("1.5", true)]
    [InlineData("2.0.0", true)]
    [InlineData("1.4.2", false)]
    [InlineData("1.3.9", false)]
    [InlineData("0.9.9", false)]
    public void A_version_is_newer_by_its_first_differing_part(string latest, bool isNewer)
    {
        // The running version is fixed at 1.4.2, so for example 1.5 is newer by its minor part and
        // 1.4.2 is equal and not newer.
        using var app = TestApp.Create(s => s.AddSingleton<IAppVersionProvider>(new RunningVersion()));
        Assert.Equal(isNewer, app.Get<IVersionCompareService>().IsAvailableVersionNewer(new AvailableVersion { LatestVersion = latest }));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task Analytics_reach_hermes_and_app_center_as_consent_allows(bool consent)
    {
        var (app, backend, _) = await SignedIn();
        // Two distinct values so each event can be found by its ServerName.
        var (tracked, exempt) = (Guid.NewGuid().ToString(), Guid.NewGuid().ToString());
        var analytics = app.Get<IAnalyticsService>();
        // Before the first-run installation id, on a machine without the registry's device id.
        await analytics.RecordEvent(new AnalyticsEvent("app_open", new KeyValuePair<string, string>("ServerName", exempt)));
        // The first-run command stores the installation id, which the later event is sent with.
        await app.Bus().HandleAsync(new FirstTimeActionCommand());
        await app.Get<IConsentSettingsService>().SetAnalyticsConsentGivenAsync(consent);
        await analytics.RecordEvent(new AnalyticsEvent("vpn_success", new KeyValuePair<string, string>("ServerName", tracked)));

        // Looks for a Hermes event whose event_params.ServerName equals the value.
        bool Sent(string value) => backend.HermesEvents().Any(e => (string?)e["event_params"]?["ServerName"] == value);
        // Events are sent in the background, so this polls up to 100 times at 100 ms, about 10 s,
        // for the event sent before consent.
        for (var i = 0; i < 100 && !Sent(exempt); i++)
        {
            await Task.Delay(100);
        }

        // The event recorded before consent was given is always sent.
        Assert.True(Sent(exempt));
        // The event recorded after the consent setting reaches Hermes only when consent was given.
        Assert.Equal(consent, Sent(tracked));
        Assert.Equal(consent, AppCenterEvents.Events.Any(e => e.Properties?["ServerName"] == tracked));
    }

    /// <summary>
    /// One FakeHost serves both interfaces, so the tests steer the connection and the usage through
    /// the same object; the clock is registered only when one is given.
    /// </summary>
    private static Action<IServiceCollection> Host(FakeHost host, IDateTimeProvider? clock = null) => s =>
    {
        s.AddSingleton<IVpnConnectionManager>(host).AddSingleton<ILocalNetworkService>(host);
        if (clock != null)
        {
            s.AddSingleton(clock);
        }
    };

    /// <summary>
    /// A fresh account on the stand-in, signed in through its JWT.
    /// </summary>
    private static async Task<(ServiceProvider App, BackendStandIn Backend, string Email)> SignedIn(FakeHost? host = null, IDateTimeProvider? clock = null)
    {
        // Taken before the app is built, so the JWT below is issued by this backend.
        var backend = BackendStandIn.Start();
        var app = TestApp.Create(Host(host ?? new FakeHost(), clock));
        var email = $"{Guid.NewGuid():N}@example.com";
        // The sign-in must succeed, or every later assertion would test an anonymous session.
        Assert.True((await app.Get<IAuthorizationService>().UpgradeJwtAsync(backend.IssueJwt(email))).IsSuccess);
        // The user details have a per-process static copy: drop the last test's account.
        await app.Get<IUserDetailsQueryService>().InvalidateCache();
        return (app, backend, email);
    }

    /// <summary>
    /// Local time on the last day of the deal handler's sale window; the other clock readings are real.
    /// </summary>
    private class SaleClock : IDateTimeProvider
    {
        /// <summary>
        /// Now is fixed; all other readings use the real clock.
        /// </summary>
        public DateTime Now() => new(2023, 11, 30, 12, 0, 0);

        public bool IsFirstDayOfTheMonth() => false;

        public DateTime UtcNow() => DateTime.UtcNow;

        public long Timestamp() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>
        /// Converts to local time, consistent with Now.
        /// </summary>
        public DateTime UnixTimeStampToDateTime(long unixTimeStamp) => DateTimeOffset.FromUnixTimeSeconds(unixTimeStamp).LocalDateTime;
    }

    private class RunningVersion : IAppVersionProvider
    {
        /// <summary>
        /// Version 1.4.2, matching AppVersionString, is the base for the version comparison cases.
        /// </summary>
        public Version Version => new(1, 4, 2);

        public string AppVersionString => "1.4.2";
    }

    /// <summary>
    /// The VPN adapter (the host) and a live connection on it, whose usage counter the test sets.
    /// </summary>
    private class FakeHost : IVpnConnectionManager, ILocalNetworkService
    {
        /// <summary>
        /// Drives CheckForActiveConnection, which the tracker and data cap paths consult.
        /// </summary>
        public bool Connected { get; set; }

        /// <summary>
        /// Returned for any interface name by GetNetworkUsage.
        /// </summary>
        public double Usage { get; set; }

        public bool CheckForActiveConnection() => Connected;

        public Task ConnectAsync(ConnectionInfo connectionInfo, CancellationToken token) => Task.CompletedTask;

        public Task DisconnectAsync() => Task.CompletedTask;

        public string GetConnectedInterfaceName() => "NorroNix";

        public string GetConnectedServerIp() => BackendStandIn.Address;

        public string GetHostAddress() => "10.8.0.2";

        public LocalIpDto GetLocalIpAddress(string networkInterfaceName) => new();

        public double GetNetworkUsage(string networkInterfaceName) => Usage;

        public bool IsLocalIpv4AddressValid() => true;

        /// <summary>
        /// Never reports another VPN.
        /// </summary>
        public (bool, string) IsOtherVpnConnected() => (false, null);

        public Task StartNetworkChangeDetect() => Task.CompletedTask;
    }
}
