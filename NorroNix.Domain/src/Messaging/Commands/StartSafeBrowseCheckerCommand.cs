/*
 * An empty command that starts the tracker checker only when settings allow it.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class StartSafeBrowseCheckerCommand : ICommand
{ }
