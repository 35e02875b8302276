/*
 * Contract for a modal upgrade dialog. It exposes monthly, yearly and best premium offers, a
 * selected offer, a special deal, a top discount and the dialog type. It must handle messages
 * about fetched or failed premium offers, special-deal verification and user-detail changes. It
 * provides select-offer, upgrade, default-upgrade and back commands.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Dto;
using NorroNix.Enums;
using NorroNix.ViewModels.Base;
using MvvmDialogs;
using System.ComponentModel;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts
{
    public interface IUpgradeDialogViewModel : Base.IViewModel, INotifyPropertyChanged, IModalDialogViewModel,
        IMessageHandler<GetPremiumOffersSuccessMessage>,
        IMessageHandler<FailedToGetPremiumOffersMessage>,
        IMessageHandler<SpecialDealVerifiedMessage>,
        IMessageHandler<UserDetailsChanged>
    {
        ICommand BackCommand { get; }
        /// <summary>
        /// All three offers are settable DTOs and stay unset until the implementation assigns them.
        /// </summary>
        PremiumOfferDto BestOffer { get; set; }
        UpgradeDialogType DialogType { get; set; }
        PremiumOfferDto MonthlyOffer { get; set; }
        SelectedOffer SelectedOffer { get; set; }
        ICommand SelectOfferCommand { get; }
        SpecialDeal SpecialDeal { get; set; }
        int TopDiscount { get; set; }
        bool IsUserServiceExpired { get; set; }
        ICommand UpgradeCommand { get; }
        ICommand UpgradeDefaultCommand { get; }
        PremiumOfferDto YearlyOffer { get; set; }
    }
}
