/*
 * Carries the stored tracker list; the tracker handler publishes it only when the list is
 * non-empty.
 */
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Messaging.Messages;

public class TrackersReceivedMessage : IMessage
{
    public TrackersReceivedMessage(IList<Trackers> trackers)
    {
        Trackers = trackers;
    }

    public IList<Trackers> Trackers { get; }
}
