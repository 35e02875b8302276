namespace NorroNix.Domain.Messaging.Base
{
    /// <summary>
    /// Marker for commands handled on the bus by their one registered handler.
    /// </summary>
    public interface ICommand
    {
    }
}
