/*
 * Empty command whose handler clears stored tracker data, then publishes a cleared message.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class ClearTrackersCommand : ICommand
{
}
