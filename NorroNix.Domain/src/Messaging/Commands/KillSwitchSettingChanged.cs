/*
 * Empty command signalling a change; it does not carry the new value.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class KillSwitchSettingChanged : ICommand
{
}
