/*
 * An empty command with no data; handlers act on its type alone.
 */
using NorroNix.Domain.Messaging;

namespace NorroNix.Domain.Messaging.Commands;

public class RemovePlanExpiredActionCommand : ICommand
{
}
