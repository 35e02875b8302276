/*
 * Applies the stored analytics consent on demand and, as a message handler, can be subscribed to
 * consent change messages.
 */
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using System.Threading.Tasks;

namespace NorroNix.Analytics.AppCenter.Services.Contracts
{
    internal interface IConsentService : IMessageHandler<AnalyticsConsentChanged>
    {
        /// <summary>
        /// Configure consent task.
        /// </summary>
        /// <returns>Task</returns>
        Task ConfigureConsentAsync();
    }
}
