/*
 * Holds the user's settings in memory. It loads them synchronously from the custom data store and
 * the registry when it is constructed, and each async setter saves to the store before updating
 * its property, so a failed save leaves the old value in place. Start-on-launch lives in the
 * Windows Run registry key rather than in the store, and changing the kill switch also sends a
 * command through the message bus. Local network access is re-read from the store on every get and
 * reads as off while the kill switch is on. Custom servers are read and updated through the server
 * list service.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Extensions;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Persistence;
using NorroNix.Enums;
using System.Linq;

namespace NorroNix.Domain.Services.Implementations;
internal class SettingsService : ISettingsService 
{
    private const string DefaultTrackerStatsUrl = "http://10.25.0.100/v1/trackers/stats";

    private const string DeviceIdPath = @"SOFTWARE\Microsoft\SQMClient";
    private const string DeviceIdValueName = "MachineId";

    private const string RegistryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
    private const string ValueName = "NorroNix";

    private const string WindowsThemeName = "AppsUseLightTheme";
    private const string WindowsThemePath = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";

    private readonly ICustomDataService _customDataService;
    private readonly IMessageBus _messageBus;
    private readonly IRegistryService _registryService;
    private readonly IServerListService _serverListService;

    /// <summary>
    /// Each read blocks on the async store with GetAwaiter().GetResult(), so constructing the
    /// service performs all of this I/O on the calling thread.
    /// </summary>
    public SettingsService(IRegistryService registryService, ICustomDataService customDataService, IMessageBus messageBus,
        IServerListService serverListService)
    {
        _registryService = registryService;
        _customDataService = customDataService;
        _messageBus = messageBus;
        _serverListService = serverListService;

        var registryValue = _registryService.GetValue(RegistryPath, ValueName);
        // Any value present under the Run entry counts as enabled, whatever its content.
        IsStartOnLaunchEnabled = registryValue != null;

        IsKillSwitchEnabled = _customDataService.GetAsync<bool>(CustomDataName.IsKillSwitchEnabled).GetAwaiter().GetResult();
        IsAutoConnectEnabled = _customDataService.GetAsync<bool>(CustomDataName.IsAutoConnectEnabled).GetAwaiter().GetResult();
        IsTaskBarNotificationsEnabled = _customDataService.GetAsync<bool>(CustomDataName.IsTaskBarNotificationsEnabled).GetAwaiter().GetResult();
        IsMinimizeEnabled = _customDataService.GetAsync<bool>(CustomDataName.IsMinimizeEnabled).GetAwaiter().GetResult();
        VpnProtocolType = _customDataService.GetAsync<VpnProtocolTypeEnum>(CustomDataName.VpnProtocolType).GetAwaiter().GetResult();
        AutoConnectServerGroupType = _customDataService.GetAsync<CustomConnectionServerGroup>(CustomDataName.AutoConnectServerGroupType).GetAwaiter().GetResult();
        QuickConnectServerGroupType = _customDataService.GetAsync<CustomConnectionServerGroup>(CustomDataName.QuickConnectServerGroupType).GetAwaiter().GetResult();
        // The Atlas Shield blocking flag is stored under the IsTrackerBlockingEnabled key, and
        // SetIsAtlasShieldBlockingEnabled writes to the same key.
        IsAtlasShieldBlockingEnabled = _customDataService.GetAsync<bool>(CustomDataName.IsTrackerBlockingEnabled).GetAwaiter().GetResult();
        IsAtlasShieldEnabled = _customDataService.GetAsync<bool>(CustomDataName.IsAtlasShieldEnabled).GetAwaiter().GetResult();
        Language = _customDataService.GetAsync<Languages>(CustomDataName.Language).GetAwaiter().GetResult();
        ApplicationAppearance = _customDataService.GetAsync<AppAppearance>(CustomDataName.ApplicationAppearance).GetAwaiter().GetResult();
        ApiResolutionType = _customDataService.GetAsync<ApiResolutionType>(CustomDataName.ApiResolution).GetAwaiter().GetResult();
        ApiResolutionHostname = _customDataService.GetAsync<string>(CustomDataName.ApiResolutionHostname).GetAwaiter().GetResult();
        // A null from the store falls back to the built-in URL.
        TrackerStatsUrl = _customDataService.GetAsync<string>(CustomDataName.TrackerStatsUrl).GetAwaiter().GetResult() ?? DefaultTrackerStatsUrl;
        // This must come after IsKillSwitchEnabled is loaded, because GetLocalNetworkAccessSetting
        // reads it. The assignment itself has no effect, since the property's setter is empty.
        IsLocalNetworkAccessEnabled = GetLocalNetworkAccessSetting();
    }

    public string ApiResolutionHostname { get; private set; }

    public ApiResolutionType ApiResolutionType { get; private set; }

    public AppAppearance ApplicationAppearance { get; private set; }

    public CustomConnectionServerGroup AutoConnectServerGroupType { get; private set; }

    public bool IsAtlasShieldBlockingEnabled { get; private set; }

    public bool IsAtlasShieldEnabled { get; private set; }

    public bool IsAutoConnectEnabled { get; private set; }

    public bool IsKillSwitchEnabled { get; private set; }

    /// <summary>
    /// Every read queries the store and combines the result with the current kill switch flag.
    /// Anything assigned to this property is discarded.
    /// </summary>
    public bool IsLocalNetworkAccessEnabled { get => GetLocalNetworkAccessSetting(); private set { } }

    public bool IsMinimizeEnabled { get; private set; }

    public bool IsStartOnLaunchEnabled { get; private set; }

    public bool IsTaskBarNotificationsEnabled { get; private set; }

    public string TrackerStatsUrl { get; private set; }

    public Languages Language { get; private set; }

    public CustomConnectionServerGroup QuickConnectServerGroupType { get; private set; }

    public VpnProtocolTypeEnum VpnProtocolType { get; private set; }

    /// <summary>
    /// Every path returns a Server: an empty list, a null list or no match all yield a new default
    /// instance.
    /// </summary>
    public async Task<Server> GetCustomServer(CustomConnectionServerType type)
    {
        var customServers = await _serverListService.GetCustomServersAsync();

        if (customServers == null || !customServers.Any())
        {
            return new Server();
        }

        return customServers.FirstOrDefault(s => s.ConnectionServerType == type) ?? new Server();
    }

    public string GetWindowsDeviceId()
    {
        // Reads the machine hive and strips the braces, for example "{ab-12}" becomes "ab-12". A
        // missing value gives an empty string.
        return _registryService.GetLocalMachineValue(DeviceIdPath, DeviceIdValueName)?.ToString()?.RemoveUnwantedCharacters("{", "}") ?? string.Empty;
    }

    public bool IsDarkModeEnabled()
    {
        // This reads the store directly rather than the cached ApplicationAppearance property. An
        // explicit light or dark choice wins over the Windows setting.
        var themeConfiguration = _customDataService.GetAsync<AppAppearance>(CustomDataName.ApplicationAppearance).GetAwaiter().GetResult();

        if (themeConfiguration != AppAppearance.System)
        {
            return themeConfiguration == AppAppearance.DarkMode;
        }

        var value = _registryService.GetValue(WindowsThemePath, WindowsThemeName);

        // Windows stores AppsUseLightTheme as 0 when apps use the dark theme. A missing value
        // counts as light, and the unboxing cast expects an int.
        return value != null && (int)value == 0;
    }

    public async Task SetApiResolutionHostname(string value)
    {
        await _customDataService.SaveAsync(CustomDataName.ApiResolutionHostname, value);
        ApiResolutionHostname = value;
    }

    public async Task SetApiResolutionType(ApiResolutionType value)
    {
        await _customDataService.SaveAsync(CustomDataName.ApiResolution, value);
        ApiResolutionType = value;
    }

    public async Task SetApplicationAppearance(AppAppearance value)
    {
        await _customDataService.SaveAsync(CustomDataName.ApplicationAppearance, value);
        ApplicationAppearance = value;
    }

    public async Task SetAutoConnectEnabled(bool value)
    {
        await _customDataService.SaveAsync(CustomDataName.IsAutoConnectEnabled, value);
        IsAutoConnectEnabled = value;
    }

    public async Task SetCustomServerGroup(CustomConnectionServerGroup groupType, CustomConnectionServerType serverType)
    {
        // The group is saved as an int but read back in the constructor as the enum. Any server
        // type other than these two saves nothing and changes nothing.
        switch (serverType)
        {
            case CustomConnectionServerType.AutoConnect:
                await _customDataService.SaveAsync(CustomDataName.AutoConnectServerGroupType, (int)groupType);
                AutoConnectServerGroupType = groupType;
                break;

            case CustomConnectionServerType.QuickConnect:
                await _customDataService.SaveAsync(CustomDataName.QuickConnectServerGroupType, (int)groupType);
                QuickConnectServerGroupType = groupType;
                break;
        }
    }

    public async Task SetIsAtlasShieldBlockingEnabled(bool value)
    {
        await _customDataService.SaveAsync(CustomDataName.IsTrackerBlockingEnabled, value);
        IsAtlasShieldBlockingEnabled = value;
    }

    public async Task SetIsAtlasShieldEnabled(bool value)
    {
        await _customDataService.SaveAsync(CustomDataName.IsAtlasShieldEnabled, value);
        IsAtlasShieldEnabled = value;
    }

    public async Task SetIsKillSwitchEnabled(bool value)
    {
        await _customDataService.SaveAsync(CustomDataName.IsKillSwitchEnabled, value);
        IsKillSwitchEnabled = value;
        // The command is sent after the save and the property update, so its handler sees the new
        // value. HandleAsync throws if no handler is registered for KillSwitchSettingChanged.
        await _messageBus.HandleAsync(new KillSwitchSettingChanged());
    }

    public async Task SetLanguage(Languages selectedLanguage)
    {
        await _customDataService.SaveAsync(CustomDataName.Language, selectedLanguage);
        Language = selectedLanguage;
    }

    public async Task SetLocalNetworkAccessEnabled(bool value)
    {
        await _customDataService.SaveAsync(CustomDataName.LocalNetworkAccess, value);
        // This assignment is dropped by the empty setter; the getter shows the new value only
        // because the save above has already completed.
        IsLocalNetworkAccessEnabled = value;
    }

    public async Task SetMinimizeToTrayEnabled(bool value)
    {
        await _customDataService.SaveAsync(CustomDataName.IsMinimizeEnabled, value);
        IsMinimizeEnabled = value;
    }

    /// <summary>
    /// This is written only to the registry, synchronously, and never to the custom data store.
    /// Enabling it stores a fixed executable path with the -h argument, and disabling it deletes
    /// the value.
    /// </summary>
    public void SetStartOnLaunchEnabled(bool value)
    {
        if (value)
        {
            _registryService.SetValue(RegistryPath, ValueName, "\"C:\\Program Files\\NorroNix\\Bin\\NorroNix.exe\" -h");
        }
        else
        {
            _registryService.DeleteValue(RegistryPath, ValueName);
        }

        IsStartOnLaunchEnabled = value;
    }

    public async Task SetTaskBarNotificationsEnabled(bool value)
    {
        await _customDataService.SaveAsync(CustomDataName.IsTaskBarNotificationsEnabled, value);
        IsTaskBarNotificationsEnabled = value;
    }

    public async Task SetTrackerStatsUrl(string value)
    {
        await _customDataService.SaveAsync(CustomDataName.TrackerStatsUrl, value);
        TrackerStatsUrl = value;
    }

    public async Task SetVpnProtocolType(VpnProtocolTypeEnum protocolType)
    {
        await _customDataService.SaveAsync(CustomDataName.VpnProtocolType, protocolType);
        VpnProtocolType = protocolType;
    }

    public async Task UpdateCustomServer(Server server)
    {
        await _serverListService.UpdateCustomServerAsync(server);
    }

    /// <summary>
    /// For example, stored true with the kill switch on gives false, while stored true with the
    /// kill switch off gives true.
    /// </summary>
    private bool GetLocalNetworkAccessSetting()
    {
        return _customDataService.GetAsync<bool>(CustomDataName.LocalNetworkAccess).GetAwaiter().GetResult()
            && !IsKillSwitchEnabled;
    }
}
