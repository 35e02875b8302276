/*
 * Command carrying an integer id that stays settable after construction.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class ResolveBreach : ICommand
{
    public ResolveBreach(int id)
    {
        Id = id;
    }

    public int Id { get; set; }
}
