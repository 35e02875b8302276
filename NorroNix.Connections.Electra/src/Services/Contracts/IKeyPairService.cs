/*
 * Contract for producing a new WireGuard public and private key pair.
 */
using NorroNix.Connections.Electra.Dto;

namespace NorroNix.Connections.Electra.Services.Contracts
{
    public interface IKeyPairService
    {
        KeyPair Generate();
    }
}
