/*
 * Contract for a modal redeem-code dialog: PromoCode input, enabled and failed flags, redeem and
 * back commands, and handlers for verified or failed messages.
 */
using System.Windows.Input;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.ViewModels.Base;
using MvvmDialogs;

namespace NorroNix.ViewModels.Contracts;

public interface IRedeemCodeDialogViewModel : IViewModel, IModalDialogViewModel, IMessageHandler<RedeemCodeVerificationFailed>, IMessageHandler<RedeemCodeVerified>
{
    ICommand BackCommand { get; }
    bool IsRedeemEnabled { get; set; }
    bool IsRedeemFailed { get; set; }
    string PromoCode { get; set; }
    ICommand RedeemCommand { get; }
}
