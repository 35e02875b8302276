/*
 * Stores the analytics consent flag as a named Consent row in a repository and announces every
 * change on the message bus. Reading loads all consent rows and picks the one with the constant's
 * name, so a null list or a missing row reads as not given. Writing updates that row when it
 * exists or creates it otherwise, and both paths publish AnalyticsConsentChanged after the
 * repository call finishes.
 */
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;
using NorroNix.Persistence.Dto;

namespace NorroNix.Persistence;

internal class ConsentSettingsService : IConsentSettingsService
{
    private const string AnalyticsConsent = "AnalyticsConsent";
    private readonly IRepository<Consent> _repository;
    private readonly IMessageBus _messageBus;

    public ConsentSettingsService(IRepository<Consent> repository, IMessageBus messageBus)
    {
        _repository = repository;
        _messageBus = messageBus;
    }

    public async Task<bool> GetAnalyticsConsentGivenAsync()
    {
        var consents = await _repository.GetAsync();

        return consents?.FirstOrDefault(r => r.Name == AnalyticsConsent)?.Value ?? false;
    }

    public async Task SetAnalyticsConsentGivenAsync(bool value)
    {
        var consents = await _repository.GetAsync();

        var analyticsConsent = consents?.FirstOrDefault(r => r.Name == AnalyticsConsent);

        if (analyticsConsent is not null)
        {
            analyticsConsent.Value = value;
            await _repository.UpdateAsync(analyticsConsent);
            await _messageBus.PublishAsync(new AnalyticsConsentChanged());
            // Returning here keeps the create path below from adding a second row and sending a
            // second notification.
            return;
        }

        analyticsConsent = new Consent
        {
            Name = AnalyticsConsent,
            Value = value
        };

        await _repository.CreateAsync(analyticsConsent);
        await _messageBus.PublishAsync(new AnalyticsConsentChanged());
    }
}
