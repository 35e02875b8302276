/*
 * An empty command with no data; handlers act on its type alone.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class UnlockStreamingDialogActionCommand : ICommand
{
}
