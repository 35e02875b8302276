/*
 * Launches a Windows Installer package by starting msiexec with the install switch on the given
 * path.
 */
using System.Diagnostics;

namespace NorroNix.UpgradeService.Services;

internal class InstallerRunner : IInstallerRunner
{
    public void Run(string installerPath)
    {
        // Run returns once msiexec has started; it does not wait for the installation to finish or
        // check its exit code.
        new Process
        {
            StartInfo = new ProcessStartInfo
            {
                FileName = "msiexec.exe",
                Arguments = $"/i \"{installerPath}\"",
                UseShellExecute = false,
                Verb = "runas"
            }
        }.Start();
    }
}
