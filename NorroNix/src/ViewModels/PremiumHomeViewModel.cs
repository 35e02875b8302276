/*
 * Builds the premium home screen's server lists: it fetches servers, sorts them into continent,
 * streaming, SafeSwap and multi-hop lists, and keeps recent connections that are not Free.
 * LoadServersAsync stores the fetched list in Servers and hands it to ReloadServersAsync. The
 * periodic server list checker starts only when that reload succeeds. The two search overrides
 * share FindServers from the base class and differ in the flag they pass and the collections they
 * fill. Each result setter runs through the dispatcher at background priority. The two dialog
 * methods only publish a ShowConfirmationDialog message on the message bus.
 */
using NorroNix.ViewModels.Contracts;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.Dto;
using NorroNix.Dispatcher;
using Microsoft.Extensions.Logging;
using NorroNix.Services;
using System.Collections.ObjectModel;

namespace NorroNix.ViewModels
{
    public class PremiumHomeViewModel : HomeViewModelBase, IPremiumHomeViewModel
    {
        private readonly IMessageBus _messageBus;
        private readonly IServerQueryService _serverQueryService;
        private readonly IServerListChecker _serverListChecker;
        private readonly IPreviousConnectionsService _previousConnectionsService;
        private readonly IDispatcher _dispatcher;

        /// <summary>
        /// Passed as the interval to StartChecking. The checker decides what unit it is in.
        /// </summary>
        private const int UpdateInterval = 900000;

        /// <summary>
        /// Every field stays null with this constructor, so the loading, search and dialog
        /// overrides need the injected constructor.
        /// </summary>
        public PremiumHomeViewModel()
        {
        }

        /// <summary>
        /// Most services go to the base class. References are also kept here for the ones these
        /// overrides call, and serverQueryService is kept only here.
        /// </summary>
        public PremiumHomeViewModel(
            IMessageBus messageBus,
            IServerQueryService serverQueryService,
            IDispatcher dispatcher,
            IAnalyticsService analyticsService,
            ISettingsService settingsService,
            IServerListChecker serverListChecker,
            ILogger<PremiumHomeViewModel> logger,
            IPreviousConnectionsService previousConnectionsService,
            IDataCapService dataCapService,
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
            _messageBus = messageBus;
            _serverQueryService = serverQueryService;
            _serverListChecker = serverListChecker;
            _previousConnectionsService = previousConnectionsService;
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Fixed to true for this view model, whatever the account details say.
        /// </summary>
        public override bool IsPremium => true;

        protected override async Task<bool> LoadServersAsync()
        {
            // Servers is assigned before the reload check, so it keeps the fetched list even when
            // the reload rejects it as null or empty.
            Servers = await _serverQueryService.GetServersAsync();

            if (!await ReloadServersAsync(Servers))
            {
                return false;
            }

            // Checking starts only after a successful reload, with the same list that was just
            // shown.
            _serverListChecker.StartChecking(Servers, UpdateInterval);
            return true;
        }

        protected override async Task<bool> ReloadServersAsync(IList<Server> servers)
        {
            // A null or empty list returns false before anything is touched, so the recent and
            // regional lists keep their previous contents.
            if (servers == null || servers.Count == 0)
            {
                return false;
            }

            // Recent connections are refreshed first, from the previous-connections service rather
            // than from the servers argument.
            await SetRecentConnectionServers();

            await SetAllServerList(SetValidGroupTypes(servers, "North America"), NorthAmericaServerList);
            await SetAllServerList(SetValidGroupTypes(servers, "Europe"), EuropeServerList);
            await SetAllServerList(SetValidGroupTypes(servers, "Asia"), AsiaServerList);
            // Servers whose continent is "Australia" fill OceaniaServerList.
            await SetAllServerList(SetValidGroupTypes(servers, "Australia"), OceaniaServerList);
            await SetAllServerList(SetValidGroupTypes(servers, "Africa"), AfricaServerList);
            await SetAllServerList(SetValidGroupTypes(servers, "South America"), SouthAmericaServerList);
            await SetAllServerList(SetValidGroupTypes(servers, "Antarctica"), AntarcticaServerList);
            // Streaming entries whose Id also belongs to a Free server are dropped.
            await SetStreamingServerList(SetValidStreamingServers(servers).ToList());
            // Sorted by country before DistinctBy, so for each LocationId the SafeSwap entry that
            // comes first in country order is kept.
            await SetMultiExitServersList(servers
                .Where(s => s.Type is GroupType.SafeSwap)
                .OrderBy(s => s.CountryName)
                .DistinctBy(s => s.LocationId)
                .ToList());

            // Deduplicated by Id rather than LocationId, so several multi-hop entries at one
            // location all stay.
            await SetMultiHopServerList(servers.Where(s => s.Type is GroupType.MultiHop)
                .OrderBy(s => s.CountryName).DistinctBy(s => s.Id).ToList());
            // Runs after every list above is filled.
            CreateSearchContinentList();

            return true;
        }

        protected override async Task SearchQuickConnectServers(string value)
        {
            // An empty query clears the quick-search results without calling FindServers.
            if (string.IsNullOrEmpty(value))
            {
                await ClearQuickSearchResults();
                return;
            }
            
            var searchResult = FindServers(value, false);

            // The collections are replaced on the dispatcher thread at Background priority, after
            // the search has run on the calling thread.
            await _dispatcher.InvokeAsync(() => SetPremiumServerQuickSearchResult(searchResult), DispatcherPriority.Background);
        }

        protected override async Task SearchServers(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // Clearing the query also sends the user back to the All tab before the results
                // are emptied.
                SelectedServerListTab = Enums.SelectedServerListTab.All;
                await ClearSearchResults();
                return;
            }
            
            // The tab switches to Search before the results exist; they arrive later through the
            // dispatcher.
            SelectedServerListTab = Enums.SelectedServerListTab.Search;
            var searchResult = FindServers(value, true);

            await _dispatcher.InvokeAsync(() => SetPremiumServerSearchResult(searchResult), DispatcherPriority.Background);
        }

        protected override async Task SetRecentConnectionServers()
        {
            var servers = await _previousConnectionsService.GetPreviousServersAsync();
            // Free entries are removed, so a previously used Free server never appears in the
            // premium recent list.
            var filteredServers = servers.Where(s => s.Type is not GroupType.Free).ToList();

            // Availability is set on the filtered list before that same list is assigned as the
            // recent connections.
            await SetRecentConnectionsAvailability(filteredServers);
            await SetRecentConnectionServers(filteredServers);
        }

        protected override async Task ShowMultiHopInformationDialog()
        {
            // Only publishes the message; showing the dialog and handling the button happen
            // wherever ShowConfirmationDialog is handled.
            await _messageBus.PublishAsync(new ShowConfirmationDialog
            {
                DialogTitle = Resources.Properties.Resources.MultiHopServers,
                ConfirmationButtonContent = Resources.Properties.Resources.GotIt,
                Description = Resources.Properties.Resources.MultiHopDescription,
                DialogImage = ConfirmationDialogImage.MultiHop
            });
        }

        protected override async Task ShowSafeSwapInformationDialog()
        {
            await _messageBus.PublishAsync(new ShowConfirmationDialog
            {
                DialogTitle = Resources.Properties.Resources.UnlockSafeSwapServers,
                ConfirmationButtonContent = Resources.Properties.Resources.GotIt,
                Description = Resources.Properties.Resources.UnlockSafeSwapServersDescription,
                DialogImage = ConfirmationDialogImage.SafeSwap
            });
        }
        
        /// <summary>
        /// Keeps only Premium servers on the given continent. The type-then-country sort
        /// fixes the order in which country groups first appear, and GroupBy keeps that order.
        /// Within each country, available servers are sorted first, so DistinctBy keeps the
        /// available one when two entries share a GroupId and CityName. For example, an unavailable
        /// and an available entry for the same group and city leave only the available one.
        /// </summary>
        private static IList<Server> SetValidGroupTypes(IList<Server> servers, string continent)
        {
            return servers
                    .Where(s => s.Continent == continent &&
                                s.Type is GroupType.Premium)
                    .OrderBy(s => s.Type)
                    .ThenBy(s => s.CountryName)
                    .GroupBy(u => u.CountryName)
            .Select(group => group.OrderByDescending(s => s.IsAvailable).DistinctBy(s => new {s.GroupId, s.CityName}))
            .SelectMany(group => group)
            .ToList();
        }

        /// <summary>
        /// Splits one search result into four quick-search collections by group type. Each
        /// collection is replaced with a new ObservableCollection rather than edited in place. Each
        /// filter leaves a single type, and OrderByDescending is a stable sort, so entries keep the
        /// order FindServers returned them in.
        /// </summary>
        private void SetPremiumServerQuickSearchResult(List<ServerItemDto> searchResult)
        {
            // Premium entries only; for a shared LocationId the first one is kept.
            AllServersQuickSearchResult = new ObservableCollection<ServerItemDto>(searchResult
                .Where(s => s.GroupType is GroupType.Premium)
                .OrderByDescending(s => s.GroupType)
                .DistinctBy(s => s.LocationId));
            // Streaming, SafeSwap and multi-hop entries follow the same rule as Premium, each
            // within its own type.
            StreamingServersQuickSearchResult = new ObservableCollection<ServerItemDto>(searchResult
                .Where(s => s.GroupType is GroupType.Streaming)
                .OrderByDescending(s => s.GroupType)
                .DistinctBy(s => s.LocationId));
            SafeSwapServersQuickSearchResult = new ObservableCollection<ServerItemDto>(searchResult
                .Where(s => s.GroupType is GroupType.SafeSwap)
                .OrderByDescending(s => s.GroupType)
                .DistinctBy(s => s.LocationId));
            MultiHopServersQuickSearchResult = new ObservableCollection<ServerItemDto>(searchResult
                .Where(s => s.GroupType is GroupType.MultiHop)
                .OrderByDescending(s => s.GroupType)
                .DistinctBy(s => s.LocationId));
        }

        /// <summary>
        /// Same filtering as the quick-search setter, but it fills the full search collections
        /// shown under the Search tab.
        /// </summary>
        private void SetPremiumServerSearchResult(List<ServerItemDto> searchResult)
        {
            AllServersSearchResult = new ObservableCollection<ServerItemDto>(searchResult
                .Where(s => s.GroupType is GroupType.Premium)
                .OrderByDescending(s => s.GroupType)
                .DistinctBy(s => s.LocationId));
            StreamingServersSearchResult = new ObservableCollection<ServerItemDto>(searchResult
                .Where(s => s.GroupType is GroupType.Streaming)
                .OrderByDescending(s => s.GroupType)
                .DistinctBy(s => s.LocationId));
            SafeSwapServersSearchResult = new ObservableCollection<ServerItemDto>(searchResult
                .Where(s => s.GroupType is GroupType.SafeSwap)
                .OrderByDescending(s => s.GroupType)
                .DistinctBy(s => s.LocationId));
            MultiHopServersSearchResult = new ObservableCollection<ServerItemDto>(searchResult
                .Where(s => s.GroupType is GroupType.MultiHop)
                .OrderByDescending(s => s.GroupType)
                .DistinctBy(s => s.LocationId));
        }

        /// <summary>
        /// Returns a lazy sequence: the final filter runs only when the caller enumerates it, as
        /// ReloadServersAsync does with ToList. For example, Streaming entries with Id 5 and 7 plus
        /// a Free entry with Id 7 yield only Id 5.
        /// </summary>
        private IEnumerable<Server> SetValidStreamingServers(IList<Server> servers)
        {
            // Its source is bound to the incoming list here, so reassigning servers below does not
            // change which Free ids are found. The query is re-run each time Contains enumerates
            // it.
            var freeServerIds = servers
                .Where(s => s.Type is GroupType.Free)
                .Select(s => s.Id);

            // ToList makes a new list, so reassigning the parameter leaves the caller's list
            // unchanged.
            servers = servers
                .Where(s => s.Type is GroupType.Streaming)
                .OrderBy(s => s.Type)
                .ThenBy(s => s.CountryName)
                .ToList();

            // Contains scans the Free ids once for every Streaming entry.
            return servers.Where(s => freeServerIds.Contains(s.Id) == false);
        }
    }
}
