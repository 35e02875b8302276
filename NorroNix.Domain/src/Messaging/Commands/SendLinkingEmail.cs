/*
 * Command with an init-only email and consent flag, set through an initializer.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class SendLinkingEmail : ICommand
{
    public string Email { get; init; }

    public bool IsMarketingConsentGiven { get; init; }
}
