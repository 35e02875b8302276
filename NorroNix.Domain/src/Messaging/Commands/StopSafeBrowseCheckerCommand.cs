/*
 * An empty command that stops the tracker checker, with no settings check.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class StopSafeBrowseCheckerCommand : ICommand
{ }
