/*
 * Sends an AtlasHttpRequest and returns the raw HttpResponseMessage. The two overloads differ only
 * in whether a CancellationToken is passed.
 */
using NorroNix.Domain.Dto;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace NorroNix.Domain.Services
{
    public interface IAtlasHttpMessageHandler
    {
        Task<HttpResponseMessage> SendAsync(AtlasHttpRequest request, CancellationToken cancellationToken);

        Task<HttpResponseMessage> SendAsync(AtlasHttpRequest request);
    }
}
