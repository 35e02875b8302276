/*
 * Wraps a batch of events with the time the batch was built.
 */
using System.Collections.Generic;

namespace NorroNix.Analytics.Hermes.Dto
{
    internal class HermesEventDto
    {
        public IList<HermesEvent> Events { get; set; }

        public long BundleTimestamp { get; set; }
    }
}
