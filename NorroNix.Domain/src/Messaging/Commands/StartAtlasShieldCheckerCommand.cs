/*
 * Empty command whose handler starts the checker only when the settings allow it.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class StartAtlasShieldCheckerCommand : ICommand
{
}
