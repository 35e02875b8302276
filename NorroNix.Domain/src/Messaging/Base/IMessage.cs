namespace NorroNix.Domain.Messaging.Base
{
    /// <summary>
    /// Marker for messages published on the bus to every subscriber.
    /// </summary>
    public interface IMessage
    {
    }
}
