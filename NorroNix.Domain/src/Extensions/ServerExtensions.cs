using NorroNix.Domain.Constants;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;

namespace NorroNix.Domain.Extensions
{
    public static class ServerExtensions
    {
        /// <summary>
        /// The server list tab a server belongs to, as analytics names it.
        /// </summary>
        public static string ServerGroupTypeToEventParameter(this Server server)
        {
            return server?.Type switch
            {
                GroupType.Streaming => EventParameters.ServerListStreaming,
                GroupType.MultiHop => EventParameters.ServerListMultiHop,
                GroupType.SafeSwap => EventParameters.ServerListSafeSwap,
                _ => EventParameters.ServerListAll
            };
        }
    }
}
