/*
 * Command carrying an email string, set at construction and mutable afterwards.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class UserAddedBreachEmail : ICommand
{
    public UserAddedBreachEmail(string email)
    {
        Email = email;
    }

    public string Email { get; set; }
}
