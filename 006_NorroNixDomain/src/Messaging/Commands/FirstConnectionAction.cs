namespace NorroNix.Domain.Messaging.Commands
{
    /// <summary>
    /// Carries no data; sending this type is itself the whole signal.
    /// </summary>
    public class FirstConnectionAction : ICommand
    {
    }
}
