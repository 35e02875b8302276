/*
 * Immutable command carrying the requested shield-enabled value, which is written even when
 * unchanged.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class ChangeAtlasShieldEnabledSettingCommand : ICommand
{
    public ChangeAtlasShieldEnabledSettingCommand(bool isShieldEnabled)
    {
        IsShieldEnabled = isShieldEnabled;
    }

    public bool IsShieldEnabled { get; }
}
