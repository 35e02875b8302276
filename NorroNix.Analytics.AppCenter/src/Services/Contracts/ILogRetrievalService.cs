using Microsoft.AppCenter.Crashes;
using System.Threading.Tasks;

namespace NorroNix.Analytics.AppCenter.Services.Contracts
{
    internal interface ILogRetrievalService
    {
        /// <summary>
        /// Copy user log file.
        /// </summary>
        /// <returns>ErrorAttachmentLog.</returns>
        Task<ErrorAttachmentLog> GetApplicationLogAsync();

        /// <summary>
        /// Get windows event viewer log.
        /// </summary>
        /// <returns>ErrorAttachmentLog.</returns>
        ErrorAttachmentLog? GetEventViewerLog();
    }
}
