/*
 * Message with one settable server name string and no constructor.
 */
namespace NorroNix.Domain.Messaging.Messages;

public class UserShouldUpgradeAccount : IMessage
{
    public string ServerName { get; set; }
}
