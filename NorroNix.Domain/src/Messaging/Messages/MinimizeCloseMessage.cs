/*
 * An IMessage holding a single boolean, ShouldMinimize, which defaults to false.
 */
namespace NorroNix.Domain.Messaging.Messages
{
    public class MinimizeCloseMessage : IMessage
    {
        public bool ShouldMinimize { get; set; }
    }
}
