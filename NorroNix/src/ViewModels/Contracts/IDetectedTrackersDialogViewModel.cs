using NorroNix.ViewModels.Base;
using MvvmDialogs;

namespace NorroNix.ViewModels.Contracts;

/// <summary>
/// A dialog with the details of one detected tracker.
/// </summary>
public interface IDetectedTrackersDialogViewModel : IViewModel, IModalDialogViewModel
{
    string Date { get; set; }
    string HostnameText { get; set; }
    bool IsTrackerBlocked { get; set; }
}
