/*
 * Hands a list of Trackers to receivers as an IMessage. The property is read-only, but it holds
 * the caller's own list instance, not a copy.
 */
using System.Collections.Generic;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class CurrentSessionTrackersReceivedMessage : IMessage
    {
        public CurrentSessionTrackersReceivedMessage(IList<Trackers> trackers)
        {
            Trackers = trackers;
        }

        public IList<Trackers> Trackers { get; }
    }
}
