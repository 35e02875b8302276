/*
 * Sends a batch of events and returns true only when the service accepted them.
 */
using NorroNix.Analytics.Hermes.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorroNix.Analytics.Hermes.Services.Contracts
{
    internal interface IHermesAnalyticsApi
    {
        Task<bool> SendEventsAsync(IList<HermesEvent> events);
    }
}
