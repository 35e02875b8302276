/*
 * Forwards each call unchanged to the tunnel.dll imports and passes the native result straight
 * back. It holds no state.
 */
using NorroNix.Connections.Electra.Native;
using NorroNix.Connections.Electra.Services.Contracts;

namespace NorroNix.Connections.Electra.Services
{
    internal class WireGuardApi : IWireGuardApi
    {
        public bool Run(string configFile)
        {
            return SafeNativeMethods.Run(configFile);
        }

        public bool WireGuardGenerateKeyPair(byte[] publicKey, byte[] privateKey)
        {
            return SafeNativeMethods.WireGuardGenerateKeypair(publicKey, privateKey);
        }
    }
}
