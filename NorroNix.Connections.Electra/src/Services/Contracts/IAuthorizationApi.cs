/*
 * Abstracts the registration HTTP call, which the connection manager uses for both the register
 * and the unregister URLs.
 */
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Connections.Electra.Dto;

namespace NorroNix.Connections.Electra.Services.Contracts
{
    public interface IAuthorizationApi
    {
        Task<RegisterResponse> RegisterClientAsync(RegisterRequest request, string url, CancellationToken token);
    }
}
