using System.Diagnostics;

namespace NorroNix.Domain.Services.Implementations;

/// <summary>
/// Runs powershell.exe with the given arguments, without a window, and waits for it to exit.
/// </summary>
internal class PowerShellService : IPowerShellService
{
    public void Execute(string command)
    {
        using var process = Process.Start(new ProcessStartInfo("powershell.exe", command)
        {
            UseShellExecute = false,
            CreateNoWindow = true
        });
        process?.WaitForExit();
    }
}
