/*
 * Empty command requesting a data cap limit; it carries no arguments.
 */
namespace NorroNix.Domain.Messaging.Commands.DataCap;

public class GetDataCapLimitCommand : ICommand
{
}
