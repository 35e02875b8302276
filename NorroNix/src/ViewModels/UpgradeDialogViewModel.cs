using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using NorroNix.Domain.Constants;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.Enums;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels;

/// <summary>
/// Shows the premium offers and opens the store's purchase page for the chosen one; the payment
/// itself happens there. Auto-properties notify through PropertyChanged.Fody.
/// </summary>
public class UpgradeDialogViewModel : ViewModelBase, IUpgradeDialogViewModel
{
    private readonly IBrowserService _browserService;
    private readonly IMessageBus _messageBus;
    private readonly IUserDetailsQueryService _userDetailsQueryService;

    public UpgradeDialogViewModel(IMessageBus messageBus, IBrowserService browserService,
        IUserDetailsQueryService userDetailsQueryService)
    {
        _messageBus = messageBus;
        _browserService = browserService;
        _userDetailsQueryService = userDetailsQueryService;

        BackCommand = new RelayCommand(() => DialogResult = false);
        SelectOfferCommand = new RelayCommand<SelectedOffer>(offer => SelectedOffer = offer);
        UpgradeCommand = new RelayCommand(() => Upgrade(SelectedOffer switch
        {
            SelectedOffer.Monthly => MonthlyOffer,
            SelectedOffer.Yearly => YearlyOffer,
            _ => BestOffer
        }));
        UpgradeDefaultCommand = new RelayCommand(() => Upgrade(null));

        _messageBus.Subscribe<GetPremiumOffersSuccessMessage>(this);
        _messageBus.Subscribe<FailedToGetPremiumOffersMessage>(this);
        _messageBus.Subscribe<SpecialDealVerifiedMessage>(this);
        _messageBus.Subscribe<UserDetailsChanged>(this);
    }

    public ICommand BackCommand { get; }
    public PremiumOfferDto BestOffer { get; set; }

    /// <summary>
    /// Null while the dialog is open; Back sets false, an upgrade true.
    /// </summary>
    public bool? DialogResult { get; private set; }

    public UpgradeDialogType DialogType { get; set; }
    public bool IsUserServiceExpired { get; set; }
    public PremiumOfferDto MonthlyOffer { get; set; }
    public SelectedOffer SelectedOffer { get; set; }
    public ICommand SelectOfferCommand { get; }
    public SpecialDeal SpecialDeal { get; set; }
    public int TopDiscount { get; set; }
    public ICommand UpgradeCommand { get; }
    public ICommand UpgradeDefaultCommand { get; }
    public PremiumOfferDto YearlyOffer { get; set; }

    /// <summary>
    /// The monthly and yearly plans are picked by their period; the best offer is the one with
    /// the largest discount.
    /// </summary>
    public Task HandleAsync(GetPremiumOffersSuccessMessage message)
    {
        var offers = message.PremiumOffers;
        MonthlyOffer = offers.FirstOrDefault(o => o.SubscriptionPeriod == nameof(PremiumOfferPeriod.P1M));
        YearlyOffer = offers.FirstOrDefault(o => o.SubscriptionPeriod == nameof(PremiumOfferPeriod.P1Y));
        BestOffer = offers.MaxBy(o => o.Discount);
        TopDiscount = (int)(BestOffer?.Discount ?? 0);
        DialogType = offers.Count > 0 ? UpgradeDialogType.PremiumOffers : UpgradeDialogType.Default;
        return Task.CompletedTask;
    }

    public Task HandleAsync(FailedToGetPremiumOffersMessage message)
    {
        MonthlyOffer = YearlyOffer = BestOffer = null;
        TopDiscount = 0;
        DialogType = UpgradeDialogType.Default;
        return Task.CompletedTask;
    }

    public Task HandleAsync(SpecialDealVerifiedMessage message)
    {
        SpecialDeal = message.ActiveDeal;
        return Task.CompletedTask;
    }

    public async Task HandleAsync(UserDetailsChanged message)
    {
        IsUserServiceExpired = await _userDetailsQueryService.IsUserServiceExpired();
    }

    /// <summary>
    /// Called before each showing: clears the last result and asks for the offers and any special
    /// deal, which arrive as messages.
    /// </summary>
    public override async Task<bool> LoadContentAsync()
    {
        DialogResult = null;
        SelectedOffer = SelectedOffer.Best;
        IsUserServiceExpired = await _userDetailsQueryService.IsUserServiceExpired();
        await _messageBus.HandleAsync(new GetPremiumOffersCommand());
        await _messageBus.HandleAsync(new VerifySpecialDealCommand());
        return true;
    }

    /// <summary>
    /// The purchase page is the renewal, seasonal or plain upgrade page; a chosen offer adds its
    /// subscription period, so the store opens that plan.
    /// </summary>
    private void Upgrade(PremiumOfferDto offer)
    {
        var url = IsUserServiceExpired ? Urls.UpgradeUpgradeScreenRenewUrl : SpecialDeal switch
        {
            SpecialDeal.SummerSale => Urls.UpgradeUpgradeScreenSummerSaleUrl,
            SpecialDeal.BlackFriday => Urls.UpgradeScreenBlackFridayUrl,
            _ => Urls.UpgradeUpgradeScreenUrl
        };
        _browserService.OpenBrowser(offer == null ? url : $"{url}&plan={offer.SubscriptionPeriod}");
        DialogResult = true;
    }
}
