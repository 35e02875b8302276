/*
 * Message type with no payload; its type alone identifies the event.
 */
namespace NorroNix.Domain.Messaging.Messages
{
    public class OnBoardScreen : IMessage
    {
        public OnBoardScreen()
        {

        }
    }
}
