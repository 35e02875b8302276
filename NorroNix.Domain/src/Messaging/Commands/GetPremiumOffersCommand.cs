/*
 * Empty command requesting premium offers; it carries no arguments at all.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class GetPremiumOffersCommand : ICommand
{
}
