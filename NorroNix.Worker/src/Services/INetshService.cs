/*
 * Declares running netsh command text, either discarding or returning its output.
 */
namespace NorroNix.Worker.Services;

internal interface INetshService
{
    void ExecuteCommand(string cmd);

    string ExecuteCommandWithOutput(string cmd);
}
