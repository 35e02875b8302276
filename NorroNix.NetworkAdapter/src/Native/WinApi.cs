/*
 * Declares the Windows wininet call that reports whether the machine has an internet connection.
 */
using System.Runtime.InteropServices;

namespace NorroNix.NetworkAdapter.Native
{
    public static class WinApi
    {
        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetGetConnectedState(out int lpdwFlags, int dwReserved);
    }
}
