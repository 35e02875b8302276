/*
 * Immutable command carrying one URI string, set at construction.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class CheckForLaunchUriAction : ICommand
{
    public CheckForLaunchUriAction(string uriString)
    {
        UriString = uriString;
    }

    public string UriString { get; }
}
