/*
 * Immutable message carrying one UpgradeDialogType value, which is fixed at construction for
 * subscribers.
 */
using NorroNix.Domain.Enums;

namespace NorroNix.Domain.Messaging.Messages;

public class UpgradeDiscountMessage : IMessage
{
    public UpgradeDiscountMessage(UpgradeDialogType activeDialogType)
    {
        ActiveDialogType = activeDialogType;
    }

    public UpgradeDialogType ActiveDialogType { get; }
}
