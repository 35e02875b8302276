using System.Net.Http;
using NorroNix.Domain.Enums;

namespace NorroNix.Domain.Dto
{
    /// <summary>
    /// A request to one of the backend's service areas; the host is chosen when it is sent.
    /// </summary>
    public class AtlasHttpRequest
    {
        public AtlasHttpRequest(AtlasWebService webService, HttpMethod httpMethod, string endpoint)
        {
            WebService = webService;
            HttpMethod = httpMethod;
            Endpoint = endpoint;
        }

        public string Bearer { get; set; }

        public string Endpoint { get; }

        public HttpMethod HttpMethod { get; }

        public string JsonPayload { get; set; }

        public AtlasWebService WebService { get; }
    }
}
