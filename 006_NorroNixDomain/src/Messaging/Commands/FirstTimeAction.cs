namespace NorroNix.Domain.Messaging.Commands
{
    /// <summary>
    /// Has no fields; handlers react to receiving this type alone.
    /// </summary>
    public class FirstTimeAction : ICommand
    {
    }
}
