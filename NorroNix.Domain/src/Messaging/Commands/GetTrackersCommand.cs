/*
 * Empty command whose handler queries session trackers and publishes stored ones.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class GetTrackersCommand : ICommand
{
}
