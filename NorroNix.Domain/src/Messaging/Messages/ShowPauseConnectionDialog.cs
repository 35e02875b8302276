/*
 * Message with one settable flag for the selected time option.
 */
namespace NorroNix.Domain.Messaging.Messages;

public class ShowPauseConnectionDialog : IMessage
{
    public bool IsSetTimeSelected { get; set; }
}
