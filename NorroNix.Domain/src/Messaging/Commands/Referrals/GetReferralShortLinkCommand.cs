/*
 * Empty command requesting a short link; it carries no arguments.
 */
namespace NorroNix.Domain.Messaging.Commands.Referrals;

public class GetReferralShortLinkCommand : ICommand
{
}
