/*
 * A message carrying the new blocking flag, set once through its constructor.
 */
namespace NorroNix.Domain.Messaging.Messages;
public class AtlasShieldBlockingSettingChangedMessage : IMessage
{
    public AtlasShieldBlockingSettingChangedMessage(bool isBlockingEnabled)
    {
        IsBlockingEnabled = isBlockingEnabled;
    }

    public bool IsBlockingEnabled { get; }
}
