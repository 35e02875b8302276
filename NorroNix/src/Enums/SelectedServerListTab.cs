/*
 * Tabs of the server list; All, value 0, is the default value.
 */
namespace NorroNix.Enums;

public enum SelectedServerListTab
{
    All,
    Streaming,
    PrivacyPro,
    Search
}
