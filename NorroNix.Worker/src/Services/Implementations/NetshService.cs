using System.Diagnostics;

namespace NorroNix.Worker.Services.Implementations;

/// <summary>
/// Runs netsh.exe without a window and waits for it. A command that fails throws with netsh's own
/// message; one whose output is asked for returns it whatever the exit code.
/// </summary>
internal class NetshService : INetshService
{
    public void ExecuteCommand(string cmd)
    {
        var output = Run(cmd, out var exitCode);
        if (exitCode != 0)
        {
            throw new InvalidOperationException(output.Trim());
        }
    }

    public string ExecuteCommandWithOutput(string cmd)
    {
        return Run(cmd, out _);
    }

    private static string Run(string cmd, out int exitCode)
    {
        using var process = Process.Start(new ProcessStartInfo("netsh.exe", cmd)
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardOutput = true
        })!;
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        exitCode = process.ExitCode;
        return output;
    }
}
