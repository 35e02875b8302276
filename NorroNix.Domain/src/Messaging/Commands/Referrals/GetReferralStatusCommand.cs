/*
 * An empty command with no data; its type alone selects the handler.
 */
namespace NorroNix.Domain.Messaging.Commands.Referrals;

public class GetReferralStatusCommand : ICommand
{
}
