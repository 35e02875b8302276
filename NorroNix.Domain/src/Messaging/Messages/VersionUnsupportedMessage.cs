/*
 * Message carrying a minimum version as a string. The property is init-only, so an object
 * initializer can still replace the constructor value.
 */
namespace NorroNix.Domain.Messaging.Messages;

public class VersionUnsupportedMessage : IMessage
{
    public VersionUnsupportedMessage(string minimumSupportedVersionNumber)
    {
        MinimumSupportedVersionNumber = minimumSupportedVersionNumber;
    }

    public string MinimumSupportedVersionNumber { get; init; }
}
