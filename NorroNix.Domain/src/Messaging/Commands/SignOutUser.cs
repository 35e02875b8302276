/*
 * Empty command with no data; its type alone is the signal.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class SignOutUser : ICommand
{
}
