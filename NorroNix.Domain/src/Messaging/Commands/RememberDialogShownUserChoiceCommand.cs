/*
 * Immutable command carrying a single ChoiceToRememberType value, fixed at construction, for
 * whichever handler receives it.
 */
using NorroNix.Domain.Enums;

namespace NorroNix.Domain.Messaging.Commands;

public class RememberDialogShownUserChoiceCommand : ICommand
{
    public RememberDialogShownUserChoiceCommand(ChoiceToRememberType choiceToRememberType)
    {
        ChoiceToRememberType = choiceToRememberType;
    }

    public ChoiceToRememberType ChoiceToRememberType { get; }
}
