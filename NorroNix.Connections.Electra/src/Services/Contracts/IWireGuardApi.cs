/*
 * Contract wrapping the native tunnel run and key generation calls.
 */
namespace NorroNix.Connections.Electra.Services.Contracts
{
    public interface IWireGuardApi
    {
        bool Run(string configFile);

        bool WireGuardGenerateKeyPair(byte[] publicKey, byte[] privateKey);
    }
}
