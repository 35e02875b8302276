/*
 * Builds the crash report attachments: the application's log file for the current day and recent
 * error entries from the Windows Application event log. Neither method lets an exception escape. A
 * failed log read becomes a text attachment carrying the error message. A failed or empty event
 * query returns null so the caller can leave it out.
 */
using NorroNix.Analytics.AppCenter.Services.Contracts;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace NorroNix.Analytics.AppCenter.Services
{
    internal class LogRetrievalService : ILogRetrievalService
    {
        /// <inheritdoc/>
        public async Task<ErrorAttachmentLog> GetApplicationLogAsync()
        {
            try
            {
                // The name uses the local date formatted with invariant culture, giving log_
                // followed by eight digits for year, month and day, then .txt, whatever the user's
                // regional settings.
                var fileName = "log_" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".txt";
                var appLogsPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "NorroNix\\Logs\\" + fileName);
                var copyLogPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "NorroNix\\Logs\\" + "copy_" + fileName);
                // The file is read through a copy. Any leftover copy is removed first because
                // File.Copy without overwrite throws when the target already exists.
                if (File.Exists(copyLogPath))
                {
                    File.Delete(copyLogPath);
                }

                File.Copy(appLogsPath, copyLogPath);
                var bytes = await File.ReadAllBytesAsync(copyLogPath);
                File.Delete(copyLogPath);

                return ErrorAttachmentLog.AttachmentWithBinary(
                    bytes,
                    fileName,
                    "text/plain");
            }
            catch (Exception exception)
            {
                return ErrorAttachmentLog.AttachmentWithText(exception.Message, "error_get_log.txt");
            }
        }

        /// <inheritdoc/>
        public ErrorAttachmentLog? GetEventViewerLog()
        {
            // Selects events from the listed .NET runtime and remote access providers at level 1
            // or 2, meaning critical or error, created within the last 60000 milliseconds, that
            // is, one minute.
            var queryString = "*[System[Provider[@Name='.NET Runtime' or " +
                "@Name='.NET Runtime Optimization Service' or " +
                "@Name='RasAuto' or " +
                "@Name='RasCfg' or " +
                "@Name='RasClient' or " +
                "@Name='Rasman' or " +
                "@Name='Microsoft-Windows-RasServer' or " +
                "@Name='Microsoft-Windows-RasSstp'] " +
                "and (Level=1  or Level=2) and TimeCreated[timediff(@SystemTime) <= 60000]]] ";

            var eventsQuery = new EventLogQuery("Application", PathType.LogName, queryString);

            try
            {
                using var eventLogReader = new EventLogReader(eventsQuery);

                var eventRecords = new List<EventRecord>();

                var eventInstance = eventLogReader.ReadEvent();
                while (eventInstance is not null)
                {
                    eventRecords.Add(eventInstance);
                    eventInstance = eventLogReader.ReadEvent();
                }

                // When no events match, the method returns null instead of an empty attachment.
                if (eventRecords.Count == 0)
                {
                    return null;
                }

                var json = JsonConvert.SerializeObject(eventRecords);
                return ErrorAttachmentLog.AttachmentWithText(json, "event_viewer_logs.json");
            }
            catch
            {
                return null;
            }
        }
    }
}
