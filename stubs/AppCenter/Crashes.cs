// Stand-in for Microsoft.AppCenter.Crashes (not served): records errors with their properties and
// attachments in memory, sends nothing.
using System.Collections.Concurrent;
using System.Text;

namespace Microsoft.AppCenter.Crashes;

public static class Crashes
{
    public static bool Enabled { get; private set; } = true;

    public static ConcurrentQueue<(Exception Exception, IDictionary<string, string>? Properties, ErrorAttachmentLog[] Attachments)> Errors { get; } = new();

    public static Task SetEnabledAsync(bool enabled)
    {
        Enabled = enabled;
        return Task.CompletedTask;
    }

    /// <summary>Kept only while enabled and after AppCenter.Start was given this service.</summary>
    public static void TrackError(Exception exception, IDictionary<string, string>? properties = null, params ErrorAttachmentLog[] attachments)
    {
        if (Enabled && AppCenter.StartedServices.Contains(typeof(Crashes)))
        {
            Errors.Enqueue((exception, properties, attachments));
        }
    }
}

public record ErrorAttachmentLog(byte[] Data, string FileName, string ContentType)
{
    public static ErrorAttachmentLog AttachmentWithBinary(byte[] data, string fileName, string contentType) =>
        new(data, fileName, contentType);

    public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) =>
        new(Encoding.UTF8.GetBytes(text), fileName, "text/plain");
}
