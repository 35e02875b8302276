/*
 * Command carrying an integer email id that stays settable after construction.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class RemoveEmail : ICommand
{
    public RemoveEmail(int emailId)
    {
        EmailId = emailId;
    }

    public int EmailId { get; set; }
}
