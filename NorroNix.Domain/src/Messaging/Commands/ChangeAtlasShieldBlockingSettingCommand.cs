/*
 * Immutable command carrying the requested blocking value, which its handler compares before
 * writing.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class ChangeAtlasShieldBlockingSettingCommand : ICommand
{
    public ChangeAtlasShieldBlockingSettingCommand(bool isBlockingEnabled)
    {
        IsBlockingEnabled = isBlockingEnabled;
    }

    public bool IsBlockingEnabled { get; }
}
