/*
 * Immutable message wrapping one AvailableVersion, which is fixed at construction and passed along
 * as given.
 */
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Messaging.Messages;

public class VerifyAppUpdate : IMessage
{
    public VerifyAppUpdate(AvailableVersion availableVersion)
    {
        AvailableVersion = availableVersion;
    }

    public AvailableVersion AvailableVersion { get; }
}
