/*
 * Command carrying a manual-trigger flag, which is false unless passed.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class CheckForUpdate : ICommand
{
    public CheckForUpdate(bool isManualTrigger = false)
    {
        IsManualTrigger = isManualTrigger;
    }

    public bool IsManualTrigger { get; }
}
