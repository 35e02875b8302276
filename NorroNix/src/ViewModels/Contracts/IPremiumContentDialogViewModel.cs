/*
 * Contract for a modal premium dialog whose title, description, image, URL and analytics event
 * name are set per use, e.g. a PremiumDialogAnalyticsEvent constant.
 */
using NorroNix.Domain.Enums;
using NorroNix.ViewModels.Base;
using MvvmDialogs;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts;

public interface IPremiumContentDialogViewModel : IViewModel, IModalDialogViewModel
{
    ICommand ContinueFreeCommand { get; }
    ICommand UpgradeCommand { get; }
    string Description { get; set; }
    string Title { get; set; }
    string AnalyticsEvent { get; set; }
    string Url { get; set; }
    PremiumDialogImage DialogImage { get; set; }
}
