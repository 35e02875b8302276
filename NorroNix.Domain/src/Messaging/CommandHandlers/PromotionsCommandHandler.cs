/*
 * Decides which discount banner and special deal the UI should show, based on the user's group and
 * whether today falls inside the Black Friday window. It tracks whether the banner is still new
 * through a one-time action flag. Banner verification shows a new-banner notice until the upgrade
 * dialog handler marks that flag completed. Verification also clears leftover flags for older
 * seasonal banners.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;

namespace NorroNix.Domain.Messaging.CommandHandlers;

#pragma warning disable CA1506 // Avoid excessive class coupling
public class PromotionsCommandHandler :
    ICommandHandler<VerifyBannerDisplayCommand>,
    ICommandHandler<VerifySpecialDealCommand>,
    ICommandHandler<UpgradeDialogBannerSeenCommand>
#pragma warning restore CA1506 // Avoid excessive class coupling
{
    /// <summary>
    /// The one-time action keys are plain strings that are repeated across the handlers, so each
    /// copy must match for the flag to be read and set consistently.
    /// </summary>
    private readonly IAnalyticsService _analyticsService;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IMessageBus _messageBus;
    private readonly IOneTimeActionService _oneTimeActionService;
    private readonly IUserDetailsQueryService _userDetailsQueryService;
    /// <summary>
    /// DateTime.Parse uses the current culture, and these dates have no time part, so the end day
    /// is compared with today's date; the whole end day falls inside the window.
    /// </summary>
    private readonly DateTime _blackFridaySaleStartDay = DateTime.Parse("2023-10-24");
    private readonly DateTime _blackFridaySaleEndDay = DateTime.Parse("2023-11-30");

    public PromotionsCommandHandler(IUserDetailsQueryService userDetailsQueryService, IMessageBus messageBus,
        IAnalyticsService analyticsService, IDateTimeProvider dateTimeProvider, 
        IOneTimeActionService oneTimeActionService)
    {
        _userDetailsQueryService = userDetailsQueryService;
        _messageBus = messageBus;
        _analyticsService = analyticsService;
        _dateTimeProvider = dateTimeProvider;
        _oneTimeActionService = oneTimeActionService;
    }

    public async Task HandleAsync(VerifyBannerDisplayCommand message)
    {
        var userDetails = await _userDetailsQueryService
            .GetUserDetailsAsync(CancellationToken.None);

        // Unknown users are treated as not free: null details give a null group type, which is not
        // Free, so the None banner is published.
        if (userDetails?.GroupType != UserGroupType.Free)
        {
            await _messageBus.PublishAsync(new ShowBannerMessage(DiscountBanner.None));
            return;
        }

        if (IsBlackFridaySaleDealActive())
        {
            await _messageBus.PublishAsync(new ShowBannerMessage(DiscountBanner.BlackFriday));
            // The view event is queued without awaiting on every verification inside the window,
            // not only the first.
            Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("banner_view",
                new KeyValuePair<string, string>("Banner", "black_friday"))));
            // NewBannerActiveMessage keeps going out until the flag is set by
            // UpgradeDialogBannerSeenCommand.
            if (!await _oneTimeActionService.GetIsActionCompletedAsync("BlackFridayBannerActive"))
            {
                await _messageBus.PublishAsync(new NewBannerActiveMessage(DiscountBanner.BlackFriday));
            }
        }
        
        // Free users reach this cleanup whether or not the Black Friday window is active, so older
        // seasonal flags are removed on any run where they exist.
        if(await _oneTimeActionService.GetIsActionCompletedAsync("SummerSaleBannerActive"))
        {
            await _oneTimeActionService.RemoveActionAsync("SummerSaleBannerActive");
        }
        
        if(await _oneTimeActionService.GetIsActionCompletedAsync("SpringDealBannerActive"))
        {
            await _oneTimeActionService.RemoveActionAsync("SpringDealBannerActive");
        }
    }

    public async Task HandleAsync(VerifySpecialDealCommand message)
    {
        // Outside the window nothing is published, so listeners get no explicit negative answer.
        if (IsBlackFridaySaleDealActive())
        {
            await _messageBus.PublishAsync(new SpecialDealVerifiedMessage(SpecialDeal.BlackFriday));
        }
        
    }

    public async Task HandleAsync(UpgradeDialogBannerSeenCommand message)
    {
        // The flag is set once inside the window. Publishing None as the new banner clears the
        // new-banner indicator, and later verifications stop announcing it.
        if (IsBlackFridaySaleDealActive() &&
            !await _oneTimeActionService.GetIsActionCompletedAsync("BlackFridayBannerActive"))
        {
            await _oneTimeActionService.SetActionCompletedAsync("BlackFridayBannerActive");
            await _messageBus.PublishAsync(new NewBannerActiveMessage(DiscountBanner.None));
        }
    }
    
    /// <summary>
    /// The start bound compares the full current time, so the window opens at midnight of the start
    /// day. The end bound compares only the date.
    /// </summary>
    private bool IsBlackFridaySaleDealActive()
    {
        return _dateTimeProvider.Now() >= _blackFridaySaleStartDay &&
               _dateTimeProvider.Now().Date <= _blackFridaySaleEndDay;
    }
}
