using System;
using NorroNix.Connections.Electra.Dto;
using NorroNix.Connections.Electra.Services.Contracts;

namespace NorroNix.Connections.Electra.Services
{
    public class KeyPairService : IKeyPairService
    {
        private readonly IWireGuardApi _wireGuardApi;

        public KeyPairService(IWireGuardApi wireGuardApi)
        {
            _wireGuardApi = wireGuardApi;
        }

        /// <summary>
        /// Both buffers are 32 bytes, the WireGuard key size, so each Base64 key is 44 characters
        /// long. A failed native call throws, so no all-zero key is ever used.
        /// </summary>
        public KeyPair Generate()
        {
            var rPublic = new byte[32];
            var rPrivate = new byte[32];
            if (!_wireGuardApi.WireGuardGenerateKeyPair(rPublic, rPrivate))
            {
                throw new InvalidOperationException("Failed to generate the WireGuard key pair.");
            }

            return new KeyPair(Convert.ToBase64String(rPublic), Convert.ToBase64String(rPrivate));
        }
    }
}
