/*
 * Empty command requesting referral stats; it carries no arguments.
 */
namespace NorroNix.Domain.Messaging.Commands.Referrals;

public class GetReferralStatsCommand : ICommand
{
}
