/*
 * An empty command with no data, dispatched purely by its type.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class SafeBrowseInfoAction : ICommand
{
}
