/*
 * Pairs an event name with its parameters. The params array is stored as given, not copied, so
 * passing no parameters gives an empty list.
 */
using System.Collections.Generic;

namespace NorroNix.Domain.Dto
{
    /// <summary>
    /// A named analytics event with its parameters.
    /// </summary>
    public class AnalyticsEvent
    {
        public AnalyticsEvent(string eventName, params KeyValuePair<string, string>[] parameters)
        {
            EventName = eventName;
            Parameters = parameters;
        }

        public string EventName { get; }

        public IReadOnlyList<KeyValuePair<string, string>> Parameters { get; }
    }
}
