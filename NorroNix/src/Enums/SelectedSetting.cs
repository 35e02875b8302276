/*
 * Settings pages that can be selected; Account, value 0, is the default.
 */
namespace NorroNix.Enums;

public enum SelectedSetting
{
    Account,
    Security,
    Protocols,
    AppSettings,
    Connectivity
}
