/*
 * Contract for the referral view model, holding the referral link, the invited-friend count and
 * the premium days. It must handle referral stats, short-link and SignInSuccess messages, and it
 * offers commands that open the browser and copy the link.
 */
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Messaging.Messages.Referrals;
using NorroNix.ViewModels.Base;
using System.ComponentModel;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts.Referral
{
    public interface IReferralViewModel : Base.IViewModel, INotifyPropertyChanged,
        IMessageHandler<ReferralStatsSuccessMessage>,
        IMessageHandler<ReferralShortLinkSuccessMessage>,
        IMessageHandler<SignInSuccess>
    {
        string ReferralLink { get; set; }
        int FriendsInvited { get; set; }
        int PremiumDays { get; set; }
        ICommand OpenBrowserCommand { get; }
        ICommand CopyLinkCommand { get; }
    }
}
