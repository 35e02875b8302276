/*
 * Contract for the account page: bindable user fields (email, id, expiry date, premium, signed-in
 * and expired flags) and commands to copy to the clipboard, renew a current or expired plan,
 * redeem a code, upgrade and sign out. It also declares handlers for UserDetailsChanged and
 * SetAccountViewModelUserDetails messages.
 */
using System.Windows.Input;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.ViewModels.Base;

namespace NorroNix.ViewModels.Contracts;

public interface IAccountViewModel : IViewModel, IMessageHandler<UserDetailsChanged>, IMessageHandler<SetAccountViewModelUserDetails>
{
    ICommand CopyToClipboardCommand { get; }
    /// <summary>
    /// Held as a string, so any date formatting happens before it is set.
    /// </summary>
    string ExpireDate { get; set; }
    bool IsPremium { get; set; }
    bool IsSignedIn { get; set; }
    ICommand RenewPlanCommand { get; }
    ICommand RenewExpiredPlanCommand { get; }
    ICommand RedeemCodeCommand { get; }
    ICommand SignOutCommand { get; }
    ICommand UpgradeCommand { get; }
    string UserEmail { get; set; }
    bool IsUserServiceExpired { get; set; }
    string UserId { get; set; }
}
