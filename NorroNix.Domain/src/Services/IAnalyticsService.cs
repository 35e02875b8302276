/*
 * Analytics contract covering session start and end, event recording and exception recording.
 * Every member returns a Task, RecordEvent included.
 */
using NorroNix.Domain.Dto;
using System;
using System.Threading.Tasks;

namespace NorroNix.Domain.Services
{
    public interface IAnalyticsService
    {
        Task BeginSessionAsync();

        Task EndSessionAsync();

        Task RecordEvent(AnalyticsEvent analyticsEvent);

        Task RecordExceptionAsync(Exception exception);
    }
}
