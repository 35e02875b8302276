/*
 * Backs a dialog that offers a paid upgrade, with Title, Description, DialogImage and the target
 * Url set by the caller. Declining sets DialogResult to false. Upgrading opens Url in a browser,
 * records an upgrade_subscribe analytics event tagged with AnalyticsEvent as its source, and also
 * sets DialogResult to false. The result alone therefore never tells the two buttons apart.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Services;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels.AtlasShield;

public class PremiumContentDialogViewModel : Base.ViewModelBase, IPremiumContentDialogViewModel
{
    private readonly IAnalyticsService _analyticsService;
    private readonly IBrowserService _browserService;
    private string analyticsEvent;
    private string description;
    private PremiumDialogImage dialogImage;
    private bool? dialogResult;
    private string title;
    private string url;

    public PremiumContentDialogViewModel(
        IBrowserService browserService,
        IAnalyticsService analyticsService)
    {
        _browserService = browserService;
        _analyticsService = analyticsService;
        ContinueFreeCommand = new RelayCommand(ContinueFree);
        UpgradeCommand = new RelayCommand(GoToWebPage);
    }

    /// <summary>
    /// This value is never sent on its own; it becomes the source tag of the event that GoToWebPage
    /// records.
    /// </summary>
    public string AnalyticsEvent
    {
        get => analyticsEvent;
        set
        {
            if (string.Equals(analyticsEvent, value, StringComparison.Ordinal))
            {
                return;
            }

            analyticsEvent = value;
            this.RaisePropertyChanged("AnalyticsEvent");
        }
    }

    public System.Windows.Input.ICommand ContinueFreeCommand { get; }

    public string Description
    {
        get => description;
        set
        {
            if (string.Equals(description, value, StringComparison.Ordinal))
            {
                return;
            }

            description = value;
            this.RaisePropertyChanged("Description");
        }
    }

    public PremiumDialogImage DialogImage
    {
        get => dialogImage;
        set
        {
            if (dialogImage == value)
            {
                return;
            }

            dialogImage = value;
            this.RaisePropertyChanged("DialogImage");
        }
    }

    /// <summary>
    /// The setter is private and both commands set the value to false. Because equal values are
    /// skipped, only the first press raises a change notification.
    /// </summary>
    public bool? DialogResult
    {
        get => dialogResult;
        private set
        {
            if (dialogResult == value)
            {
                return;
            }

            dialogResult = value;
            this.RaisePropertyChanged("DialogResult");
        }
    }

    public string Title
    {
        get => title;
        set
        {
            if (string.Equals(title, value, StringComparison.Ordinal))
            {
                return;
            }

            title = value;
            this.RaisePropertyChanged("Title");
        }
    }

    public System.Windows.Input.ICommand UpgradeCommand { get; }

    public string Url
    {
        get => url;
        set
        {
            if (string.Equals(url, value, StringComparison.Ordinal))
            {
                return;
            }

            url = value;
            this.RaisePropertyChanged("Url");
        }
    }

    private void ContinueFree()
    {
        DialogResult = false;
    }

    private void GoToWebPage()
    {
        _browserService.OpenBrowser(Url);

        // This blocks the calling thread for one second before the event is recorded and the
        // result is set. For a command bound in the view, the calling thread is normally the UI
        // thread.
        Thread.Sleep(1000);

        // The local variable hides the field of the same name, but the source value is read
        // through the AnalyticsEvent property, and a null value is passed on unchanged.
        var analyticsEvent = new AnalyticsEvent(
            "upgrade_subscribe",
            new KeyValuePair<string, string>[] { new("source", AnalyticsEvent) });

        _analyticsService.RecordEvent(analyticsEvent);

        DialogResult = false;
    }
}
