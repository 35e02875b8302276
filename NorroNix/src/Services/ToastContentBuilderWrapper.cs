/*
 * Shows a Windows toast with a title line and a body line, unless taskbar notifications are turned
 * off in settings. The toast expires five minutes after the provider's current time. Any exception
 * while building or showing it is logged rather than thrown.
 */
using NorroNix.Domain.Services;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Uwp.Notifications;
using Windows.UI.Notifications;

namespace NorroNix.Services;

internal class ToastContentBuilderWrapper : IToastContentBuilder
{
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly ISettingsService _settingsService;
    private readonly ILogger<ToastContentBuilderWrapper> _logger;
    private ToastContentBuilder _toastContent;

    public ToastContentBuilderWrapper(
        IDateTimeProvider dateTimeProvider,
        ISettingsService settingsService,
        ILogger<ToastContentBuilderWrapper> logger)
    {
        _dateTimeProvider = dateTimeProvider;
        _settingsService = settingsService;
        _logger = logger;
    }

    public void ShowTaskBarNotification(string text, string title)
    {
        if (!_settingsService.IsTaskBarNotificationsEnabled)
        {
            return;
        }

        try
        {
            // A fresh builder is created on every call, so text added for an earlier toast is not
            // carried over.
            _toastContent = new ToastContentBuilder();

            _toastContent
                .AddText(title)
                .AddText(text)
                .Show(toast =>
                {
                    // The expiry comes from the injected clock at show time; a toast shown at
                    // 10:00 expires at 10:05.
                    toast.ExpirationTime = _dateTimeProvider.Now().AddMinutes(5);
                });
        }
        catch (Exception ex)
        {
            // Failures go only to the log, so the caller gets no signal that the toast was not
            // shown.
            _logger.Log(LogLevel.Error, ex, "ShowTaskBarNotification: Unexpected error occurred.");
        }
    }
}
