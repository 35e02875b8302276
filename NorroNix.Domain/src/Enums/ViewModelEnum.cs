/*
 * Identifies view models by enum member, each spelled like a view model name. Values are implicit
 * from 0, starting with AssistantViewModel.
 */
namespace NorroNix.Domain.Enums
{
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

        AtlasShieldViewModel
    }
}
