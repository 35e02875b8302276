using System.Diagnostics;

namespace NorroNix.Domain.Services.Implementations;

/// <summary>
/// Opens the address with the user's default browser.
/// </summary>
internal class BrowserService : IBrowserService
{
    public void OpenBrowser(string url)
    {
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }
}
