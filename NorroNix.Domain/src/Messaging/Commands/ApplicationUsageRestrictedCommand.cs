/*
 * Empty command whose type alone serves as the request signal.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class ApplicationUsageRestrictedCommand : ICommand
{
}
