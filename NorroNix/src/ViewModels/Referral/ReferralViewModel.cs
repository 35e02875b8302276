using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands.Referrals;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Messaging.Messages.Referrals;
using NorroNix.Domain.Services;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts.Referral;
using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels.Referral;

/// <summary>
/// View model for the referral screen; its counts and link are filled only from bus messages, so
/// they stay at defaults until stats and short-link replies arrive.
/// </summary>
public class ReferralViewModel : ViewModelBase, IReferralViewModel,
    IMessageHandler<ReferralStatsSuccessMessage>, IMessageHandler<ReferralShortLinkSuccessMessage>, IMessageHandler<SignInSuccess>
{
    private readonly IBrowserService _browserService;
    private readonly IMessageBus _messageBus;
    private readonly IUserDetailsQueryService _userDetailsQueryService;

    private int _friendsInvited;
    private int _premiumDays;
    private string _referralLink;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReferralViewModel"/> class.
    /// </summary>
    public ReferralViewModel(IMessageBus messageBus, IBrowserService browserService, IUserDetailsQueryService userDetailsQueryService)
    {
        _messageBus = messageBus;
        _browserService = browserService;
        // The constructor subscribes to the bus, so this instance keeps receiving messages for as
        // long as the bus holds the subscription.
        _userDetailsQueryService = userDetailsQueryService;

        OpenBrowserCommand = new RelayCommand(OpenBrowser);
        CopyLinkCommand = new RelayCommand(CopyLinkToClipboard);

        messageBus.Subscribe<ReferralStatsSuccessMessage>(this);
        messageBus.Subscribe<ReferralShortLinkSuccessMessage>(this);
        messageBus.Subscribe<SignInSuccess>(this);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ReferralViewModel"/> class.
    /// </summary>
    public ReferralViewModel()
    {
        // The parameterless constructor has no services, so only the commands' null-free paths are
        // usable; calling OpenBrowser or copying would reach null fields.
        LoadDesignTimeData();
    }

    /// <summary>
    /// Gets the copy link command.
    /// </summary>
    public ICommand CopyLinkCommand { get; }

    /// <summary>
    /// Gets or sets the number of friends invited by you.
    /// </summary>
    public int FriendsInvited
    {
        get => _friendsInvited;
        set
        {
            if (_friendsInvited == value)
            {
                return;
            }

            _friendsInvited = value;

            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets the open browser command.
    /// </summary>
    public ICommand OpenBrowserCommand { get; }

    /// <summary>
    /// Gets or sets the number of premium days received using referral program.
    /// </summary>
    public int PremiumDays
    {
        get => _premiumDays;
        set
        {
            if (_premiumDays == value)
            {
                return;
            }

            _premiumDays = value;

            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets the referral link.
    /// </summary>
    public string ReferralLink
    {
        get => _referralLink;
        set
        {
            if (string.Equals(_referralLink, value, StringComparison.Ordinal))
            {
                return;
            }

            _referralLink = value;

            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Handle the <see cref="ReferralStatsSuccessMessage"/>.
    /// </summary>
    /// <param name="message">Message containing results.</param>
    public async Task HandleAsync(ReferralStatsSuccessMessage message)
    {
        // The comparison must run before PremiumDays is overwritten below; a rise from 10 to 15
        // days forces a fresh user-details fetch, while equal or fewer days skip it.
        if (message.ReferralStats.ReferringUsersDays > PremiumDays)
        {
            await _userDetailsQueryService.ForceGetUserDetailsAsync(CancellationToken.None);
        }

        PremiumDays = message.ReferralStats.ReferringUsersDays;
        FriendsInvited = message.ReferralStats.AcceptedInvitations;
    }

    /// <summary>
    /// Handle the <see cref="ReferralShortLinkSuccessMessage"/>.
    /// </summary>
    /// <param name="message">Message containing results.</param>
    public Task HandleAsync(ReferralShortLinkSuccessMessage message)
    {
        ReferralLink = message.ShortLink;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Handle the <see cref="SignInSuccess"/>.
    /// </summary>
    /// <param name="message">Message containing results.</param>
    public async Task HandleAsync(SignInSuccess message)
    {
        // The stats and link requests are reissued after sign-in because both depend on the
        // signed-in account.
        await _messageBus.HandleAsync(new GetReferralStatsCommand());
        await _messageBus.HandleAsync(new GetReferralShortLinkCommand());
    }

    /// <inheritdoc />
    public override async Task<bool> Initialize()
    {
        await _messageBus.HandleAsync(new GetReferralStatsCommand());
        await _messageBus.HandleAsync(new GetReferralShortLinkCommand());
        return true;
    }

    /// <inheritdoc />
    public override async Task<bool> LoadContentAsync()
    {
        // The link is fetched again only when it is still null or empty, so a link already
        // received is not requested on every load.
        if (string.IsNullOrEmpty(ReferralLink))
        {
            await _messageBus.HandleAsync(new GetReferralShortLinkCommand());
        }

        return true;
    }

    private void CopyLinkToClipboard()
    {
        // With no link yet, copying does nothing and no success notification is shown.
        if (string.IsNullOrEmpty(ReferralLink))
        {
            return;
        }

        // Another process holding the clipboard open makes the copy fail; nothing is copied and
        // no notification is shown.
        try
        {
            Clipboard.SetText(ReferralLink);
        }
        catch (ExternalException)
        {
            return;
        }

        // The publish is not awaited, so the notification is fire-and-forget and any failure in it
        // is not observed here.
        _messageBus.PublishAsync(new ShowNotificationMessage(NotificationArea.WindowArea)
        {
            Message = NorroNix.Resources.Properties.Resources.NotificationReferralLinkCopied,
            IsSuccess = true,
        });
    }

    private void LoadDesignTimeData()
    {
        FriendsInvited = 5;
        PremiumDays = 15;
        ReferralLink = "https://www.product.example/linkname";
    }

    private void OpenBrowser()
        => _browserService.OpenBrowser("https://www.product.example/refer-a-friend");
}
