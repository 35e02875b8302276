/*
 * Declares two cdecl entry points of tunnel.dll: one runs the tunnel service from a config file
 * path passed as a UTF-16 string, the other fills caller-provided public and private key buffers.
 */
using System.Runtime.InteropServices;

namespace NorroNix.Connections.Electra.Native
{
    public class SafeNativeMethods
    {
        [DllImport(@"tunnel.dll", EntryPoint = "WireGuardTunnelService", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Run([MarshalAs(UnmanagedType.LPWStr)] string configFile);

        [DllImport(@"tunnel.dll", EntryPoint = "WireGuardGenerateKeypair", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool WireGuardGenerateKeypair(byte[] publicKey, byte[] privateKey);
    }
}
