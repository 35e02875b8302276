/*
 * Names the images a confirmation dialog can show, one per dialog topic. Values are implicit,
 * starting at 0 with ShieldDisableBlockingConfirmation.
 */
namespace NorroNix.Domain.Enums
{
    public enum ConfirmationDialogImage
    {
        ShieldDisableBlockingConfirmation,
        DataBreachRemoveEmail,
        Streaming,
        SafeSwap,
        MultiHop,
        PrivacyPro,
        PremiumContentAhead,
        Reconnect,
        TidyingUp,
        ServerUnderMaintenance,
        FeedbackMessageRemove,
    }
}
