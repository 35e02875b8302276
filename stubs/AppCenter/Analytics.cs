// Stand-in for Microsoft.AppCenter.Analytics (not served): records events in memory, sends nothing.
using System.Collections.Concurrent;

namespace Microsoft.AppCenter.Analytics;

public static class Analytics
{
    public static bool Enabled { get; private set; } = true;

    public static ConcurrentQueue<(string Name, IDictionary<string, string>? Properties)> Events { get; } = new();

    public static Task SetEnabledAsync(bool enabled)
    {
        Enabled = enabled;
        return Task.CompletedTask;
    }

    /// <summary>Kept only while enabled and after AppCenter.Start was given this service.</summary>
    public static void TrackEvent(string name, IDictionary<string, string>? properties = null)
    {
        if (Enabled && AppCenter.StartedServices.Contains(typeof(Analytics)))
        {
            Events.Enqueue((name, properties));
        }
    }
}
