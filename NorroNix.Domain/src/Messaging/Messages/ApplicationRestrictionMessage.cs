/*
 * A message with no data; subscribers match it by its type alone.
 */
namespace NorroNix.Domain.Messaging.Messages;

public class ApplicationRestrictionMessage: IMessage
{
}
