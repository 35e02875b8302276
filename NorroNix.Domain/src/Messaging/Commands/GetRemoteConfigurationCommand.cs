/*
 * Empty command requesting remote configuration; it carries no arguments at all.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class GetRemoteConfigurationCommand : ICommand
{
}
