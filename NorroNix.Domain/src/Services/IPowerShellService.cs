namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Runs a PowerShell command and waits for it to end.
    /// </summary>
    public interface IPowerShellService
    {
        void Execute(string command);
    }
}
