/*
 * Empty command requesting breaches; it carries no arguments at all.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class GetBreachesCommand : ICommand
{
}
