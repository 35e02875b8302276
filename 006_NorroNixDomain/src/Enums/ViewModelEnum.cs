namespace NorroNix.Domain.Enums
{
    /// <summary>
    /// Names used to navigate to view models.
    /// </summary>
    public enum ViewModelEnum
    {
        AssistantViewModel,

        DataBreachViewModel,

        DataBreachInfoViewModel,

        DataBreachEmailListViewModel,

        ProtectMyDevicesViewModel,

        PremiumHomeViewModel,

        FreeHomeViewModel,

        SettingsViewModel,

        ReferralViewModel,

        AtlasShieldViewModel,

        // Names the screens send for the values above.
        Assistant,

        AssistantView,

        AssistantMainViewModel,

        SettingsView,

        ShieldViewModel,

        ProtectMyDevicesInfoViewModel,

        ReferralView,

        DataBreachDetails,

        DataBreachInfo,

        Home
    }
}
