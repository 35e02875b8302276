/*
 * Premium dialog images. SafeBrowse is 0, the default value.
 */
namespace NorroNix.Domain.Enums
{
    public enum PremiumDialogImage
    {
        SafeBrowse,

        DataBreach,

        DataBreachAdvancedInfo,

        FeedbackSupportChat
    }
}
