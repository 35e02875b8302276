/*
 * Analytics event names for premium dialogs; both share the "DataBreachRemoveEmail" prefix, so
 * matching must use the full string.
 */
namespace NorroNix.Services
{
    public static class PremiumDialogAnalyticsEvent
    {
        public const string DataBreachAddEmail = "DataBreachRemoveEmail Add Email";
        public const string DataBreachAdvancedInfo = "DataBreachRemoveEmail Advanced Info";
    }
}
