/*
 * Shows the free-tier home screen: it loads the server list, sorts it into per-continent,
 * streaming, SafeSwap and MultiHop lists, and runs searches over it, filling the base class's
 * bound collections. LoadServersAsync fetches the servers into Servers, rebuilds every list
 * through ReloadServersAsync, and only then starts periodic list checking. Searches are computed
 * first and then applied on the dispatcher at background priority. The commands and the
 * locked-feature dialogs record analytics and open upgrade pages in the browser. The continent and
 * streaming filters hide SafeSwap entries in cities that already have a Free server.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Messaging.Messages.DataCap;
using NorroNix.Domain.Messaging.Messages.UserFeedback;
using NorroNix.Domain.Services;
using NorroNix.Dispatcher;
using NorroNix.Dto;
using NorroNix.Enums;
using NorroNix.Resources.Properties;
using NorroNix.Services;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;

namespace NorroNix.ViewModels
{
    public class FreeHomeViewModel : HomeViewModelBase, IFreeHomeViewModel
    {
        /// <summary>
        /// Passed to the server list checker together with the loaded list as its checking period.
        /// </summary>
        private const int UpdateInterval = 900000; // 15 minutes

        private readonly IAnalyticsService _analyticsService;
        private readonly IBrowserService _browserService;
        private readonly IDispatcher _dispatcher;
        private readonly IMessageBus _messageBus;
        private readonly IPreviousConnectionsService _previousConnectionsService;
        private readonly IServerListChecker _serverListChecker;
        private readonly IServerQueryService _serverQueryService;

        /// <summary>
        /// Leaves every service field and every command null, so the members that use them can only
        /// run on an instance made by the full constructor.
        /// </summary>
        public FreeHomeViewModel() { }

        // ReSharper disable once TooManyDependencies
        public FreeHomeViewModel(
            IMessageBus messageBus,
            IServerQueryService serverQueryService,
            IPreviousConnectionsService previousConnectionsService,
            IDispatcher dispatcher,
            IAnalyticsService analyticsService,
            ISettingsService settingsService,
            IServerListChecker serverListChecker,
            IDataCapService dataCapService,
            ILogger<FreeHomeViewModel> logger,
            IActiveTimeUpdateService activeTimeUpdateService,
            IUserDetailsQueryService userDetailsQueryService,
            IRemoteConfigurationService remoteConfigurationService,
            IPauseTimerService pauseTimerService,
            IBrowserService browserService)
            : base(
                  messageBus,
                  dispatcher,
                  analyticsService,
                  settingsService,
                  serverListChecker,
                  logger,
                  previousConnectionsService,
                  dataCapService,
                  userDetailsQueryService,
                  activeTimeUpdateService,
                  remoteConfigurationService,
                  pauseTimerService,
                  browserService)
        {
            _serverQueryService = serverQueryService;
            _analyticsService = analyticsService;
            _browserService = browserService;
            _serverListChecker = serverListChecker;
            _messageBus = messageBus;
            _previousConnectionsService = previousConnectionsService;
            _dispatcher = dispatcher;
            // Commands are created here, after the fields are set, because each handler uses the
            // analytics and browser services.
            UpgradeCommand = new RelayCommand(GoToUpgrade);
            DataCapUpgradeCommand = new RelayCommand(GoToDataCapUpgrade);
            SpecialDealButtonCommand = new RelayCommand(OpenDealsPage);
        }

        public override bool IsPremium => false;

        /// <summary>
        /// Returns false without starting the checker when the fetched list is null or empty, since
        /// ReloadServersAsync rejects such a list.
        /// </summary>
        protected override async Task<bool> LoadServersAsync()
        {
            // Servers must be assigned before the reload, because SetRecentConnectionServers reads
            // the Servers property rather than the list passed in.
            Servers = await _serverQueryService.GetServersAsync();

            if (!await ReloadServersAsync(Servers))
            {
                return false;
            }

            _serverListChecker.StartChecking(Servers, UpdateInterval);

            return true;
        }

        /// <summary>
        /// Rebuilds every derived list from the given servers and returns false, changing nothing,
        /// for a null or empty list.
        /// </summary>
        protected override async Task<bool> ReloadServersAsync(IList<Server> servers)
        {
            if (servers == null || servers.Count == 0)
            {
                return false;
            }

            await SetRecentConnectionServers();

            // Each continent list gets only Free, SafeSwap and Premium servers of that continent,
            // deduplicated and filtered by SetValidGroupTypes.
            await SetAllServerList(SetValidGroupTypes(servers, "North America"), NorthAmericaServerList);
            await SetAllServerList(SetValidGroupTypes(servers, "Europe"), EuropeServerList);
            await SetAllServerList(SetValidGroupTypes(servers, "Asia"), AsiaServerList);
            // Servers whose continent is "Australia" fill the Oceania list.
            await SetAllServerList(SetValidGroupTypes(servers, "Australia"), OceaniaServerList);
            await SetAllServerList(SetValidGroupTypes(servers, "Africa"), AfricaServerList);
            await SetAllServerList(SetValidGroupTypes(servers, "South America"), SouthAmericaServerList);
            await SetAllServerList(SetValidGroupTypes(servers, "Antarctica"), AntarcticaServerList);

            await SetStreamingServerList(SetValidStreamingServers(servers).ToList());

            // SafeSwap and MultiHop servers are sorted by country name and keep only the first
            // entry for each Id.
            await SetMultiExitServersList(servers.Where(s => s.Type == GroupType.SafeSwap).OrderBy(s => s.CountryName).DistinctBy(s => s.Id).ToList());

            await SetMultiHopServerList(servers.Where(s => s.Type == GroupType.MultiHop).OrderBy(s => s.CountryName).DistinctBy(s => s.Id).ToList());

            // Runs last, after all lists above are filled.
            CreateSearchContinentList();
            return true;
        }

        protected override async Task SearchQuickConnectServers(string value)
        {
            // An empty query clears the quick results and resets the empty-result flag instead of
            // searching.
            if (string.IsNullOrEmpty(value))
            {
                IsQuickConnectSearchResultEmpty = false;
                await ClearQuickSearchResults();
                return;
            }

            var searchResult = FindServers(value,false);

            // The search runs on the caller's thread; only assigning the result collections goes
            // through the dispatcher.
            await _dispatcher.InvokeAsync(() =>
            {
                SetFreeServersQuickSearchResult(searchResult);
            }, DispatcherPriority.Background);
        }

        protected override async Task SearchServers(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // An empty query switches back to the All tab before clearing, so the UI leaves
                // the search tab.
                SelectedServerListTab = SelectedServerListTab.All;
                await ClearSearchResults();
                IsSearchResultEmpty = false;
                return;
            }

            SelectedServerListTab = SelectedServerListTab.Search;
            var searchResult = FindServers(value, true);

            await _dispatcher.InvokeAsync(() =>
            {
                SetFreeServersSearchResult(searchResult);
            }, DispatcherPriority.Background);
        }

        protected override async Task SetRecentConnectionServers()
        {
            var previousServers = await _previousConnectionsService.GetPreviousServersAsync();
            // This query is deferred, so each Contains call below enumerates Servers again.
            var freeServerIds = Servers.Where(s => s.Type == GroupType.Free).Select(s => s.Id);

            // Keeps previous connections of Free or Streaming type whose Id matches a Free server
            // in the current list; any other previous entry is dropped, including a Streaming one
            // whose Id has no Free match.
            var filteredServers = previousServers
                .Where(s => (s.Type == GroupType.Free || s.Type == GroupType.Streaming) && freeServerIds.Contains(s.Id))
                .ToList();

            // Availability is set before the recent list itself is assigned.
            await SetRecentConnectionsAvailability(filteredServers);
            await SetRecentConnectionServers(filteredServers);
        }

        protected override async Task ShowMultiHopInformationDialog()
        {
            await _messageBus.PublishAsync(new ShowConfirmationDialog
            {
                DialogTitle = Resources.Properties.Resources.MultiHopServers,
                ConfirmationButtonContent = Resources.Properties.Resources.AccessMultiHopServers,
                CancelButtonContent = Resources.Properties.Resources.NoThanks,
                Description = Resources.Properties.Resources.MultiHopDescription,
                DialogImage = ConfirmationDialogImage.MultiHop,
                PrimaryButtonCallback = () => Task.Run(() =>
                {
                    _browserService.OpenBrowser("https://www.vendor-store.example/get?utm_campaign=windows&utm_term=multihoplist");
                })
            });
        }

        protected override async Task ShowSafeSwapInformationDialog()
        {
            await _messageBus.PublishAsync(new ShowConfirmationDialog
            {
                DialogTitle = Resources.Properties.Resources.UnlockSafeSwapServers,
                ConfirmationButtonContent = Resources.Properties.Resources.AccessSafeSwapServers,
                CancelButtonContent = Resources.Properties.Resources.NoThanks,
                Description = Resources.Properties.Resources.UnlockSafeSwapServersDescription,
                DialogImage = ConfirmationDialogImage.SafeSwap,
                PrimaryButtonCallback = () => Task.Run(() =>
                {
                    _browserService.OpenBrowser("https://www.vendor-store.example/get?utm_campaign=windows&utm_term=safeswaplist");
                })
            });
        }

        /// <summary>
        /// Builds one continent's list: for example, if a country has a Free server in city A and
        /// SafeSwap servers in A and B, the SafeSwap server in A is removed and the one in B stays.
        /// </summary>
        private static IList<Server> SetValidGroupTypes(IList<Server> servers, string continent)
        {
            // Within each country, available servers sort first, so when two entries share a
            // GroupId and city the available one is kept. Groups come out in the order their
            // country first appears in the Type-then-country ordering.
            var grouplist = servers.Where(s =>
                    s.Continent == continent &&
                    (s.Type == GroupType.Free ||
                    s.Type == GroupType.SafeSwap ||
                    s.Type == GroupType.Premium))
                .OrderBy(s => s.Type)
                .ThenBy(s => s.CountryName)
                .GroupBy(s => s.CountryName, (u, grp) =>
                    grp.OrderByDescending(s => s.IsAvailable).DistinctBy(s => new
                    {
                        s.GroupId,
                        s.CityName
                    }))
                .ToList();

            // City names are collected across every country of the continent, not per country.
            var freeServerNames = grouplist
                .SelectMany(s => s
                .Where(b => b.Type == GroupType.Free)
                .Select(d => new { d.Id, d.CityName }));

            var multiexitServerNames = grouplist
                .SelectMany(s => s
                .Where(b => b.Type == GroupType.SafeSwap)
                .Select(d => new { d.Id, d.CityName }));

            // Selects the SafeSwap Ids whose city matches any Free server's city; the final filter
            // removes every server carrying one of these Ids.
            var multiExitIdsInFreeCities = multiexitServerNames
                .Where(p => freeServerNames.Any(p2 => p2.CityName == p.CityName)).Select(s => s.Id);
            return grouplist
                .SelectMany(group => group.Where(s => !multiExitIdsInFreeCities.Contains(s.Id)))
                .ToList();
        }

        private void GoToDataCapUpgrade()
        {
            // The analytics event is recorded before the upgrade page opens.
            _analyticsService.RecordEvent(new AnalyticsEvent("upgrade_datacap"));
            _browserService.OpenBrowser("https://www.vendor-store.example/get?utm_campaign=windows&utm_term=data_cap_pop_up");
        }

        private void OpenDealsPage()
        {
            // Records a banner click with the banner name as a key and value pair before opening
            // the deals page.
            _analyticsService.RecordEvent(new AnalyticsEvent("banner_click",
                new KeyValuePair<string, string>("Banner", "black_friday")));
            _browserService.OpenBrowser("https://www.vendor-store.example/get?utm_campaign=windows&utm_term=banner_blackFriday");
        }

        private void GoToUpgrade()
        {
            _analyticsService.RecordEvent(new AnalyticsEvent("home_upgrade"));
            _browserService.OpenBrowser("https://www.vendor-store.example/get?utm_campaign=windows&utm_term=server_list_cta");
        }

        /// <summary>
        /// Splits one result list into the four search collections; a SafeSwap result appears both
        /// in the All collection and in the SafeSwap collection.
        /// </summary>
        private void SetFreeServersSearchResult(List<ServerItemDto> searchResult)
        {

            // OrderBy on IsPremium puts non-premium results (false) before premium ones, and
            // because the sort is stable it keeps the order FindServers returned within each part.
            AllServersSearchResult = new ObservableCollection<ServerItemDto>(
                searchResult.Where(
                   s => s.GroupType == GroupType.Free || s.GroupType == GroupType.SafeSwap || s.GroupType == GroupType.Premium)
                   .OrderBy(s => s.IsPremium));

            StreamingServersSearchResult = new ObservableCollection<ServerItemDto>(
                searchResult.Where(
                    s => s.GroupType == GroupType.Streaming)
                   .OrderBy(s => s.IsPremium));

            SafeSwapServersSearchResult = new ObservableCollection<ServerItemDto>(
                searchResult.Where(
                    s => s.GroupType == GroupType.SafeSwap)
                .OrderBy(s => s.IsPremium));

            MultiHopServersSearchResult = new ObservableCollection<ServerItemDto>(
                searchResult.Where(
                    s => s.GroupType == GroupType.MultiHop)
                .OrderBy(s => s.IsPremium));
        }

        /// <summary>
        /// Same split as the full search, but fills the quick-connect collections.
        /// </summary>
        private void SetFreeServersQuickSearchResult(List<ServerItemDto> searchResult)
        {

            AllServersQuickSearchResult = new ObservableCollection<ServerItemDto>(
                searchResult.Where(
                   s => s.GroupType == GroupType.Free || s.GroupType == GroupType.SafeSwap || s.GroupType == GroupType.Premium)
                    .OrderBy(s => s.IsPremium));

            StreamingServersQuickSearchResult = new ObservableCollection<ServerItemDto>(
                searchResult.Where(
                    s => s.GroupType == GroupType.Streaming)
                    .OrderBy(s => s.IsPremium));

            SafeSwapServersQuickSearchResult = new ObservableCollection<ServerItemDto>(
                searchResult.Where(
                    s => s.GroupType == GroupType.SafeSwap)
                    .OrderBy(s => s.IsPremium));

            MultiHopServersQuickSearchResult = new ObservableCollection<ServerItemDto>(
                searchResult.Where(
                    s => s.GroupType == GroupType.MultiHop)
                    .OrderBy(s => s.IsPremium));
        }

        /// <summary>
        /// Returns a deferred query over the given list, so it is evaluated when the caller
        /// enumerates it.
        /// </summary>
        private IEnumerable<Server> SetValidStreamingServers(IList<Server> servers)
        {
            // All entries here share one Type, so the ordering is effectively by country name.
            var streamingServers = servers.Where(s => s.Type == GroupType.Streaming)
                .OrderBy(s => s.Type)
                .ThenBy(s => s.CountryName);

            var freeServerNames = servers.Where(s => s.Type == GroupType.Free)
                .Select(s => new { s.Id, s.CityName });

            var multiexitServerNames = servers.Where(s => s.Type == GroupType.SafeSwap)
                .Select(s => new { s.Id, s.CityName });

            // Same city rule as SetValidGroupTypes, applied over the whole list instead of one
            // continent.
            var multiExitIdsInFreeCities = multiexitServerNames
                .Where(p => freeServerNames.Any(p2 => p2.CityName == p.CityName))
                .Select(s => s.Id);

            // A streaming server is dropped only if its Id equals the Id of a SafeSwap server in a
            // city that also has a Free server.
            return streamingServers.Where(s => !multiExitIdsInFreeCities.Contains(s.Id));
        }
    }
}
