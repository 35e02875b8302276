/*
 * Contract for the view model behind the tracker-blocking screen. It exposes bound state, such as
 * the tracker list and counts and the VPN, protocol and account flags, together with the commands
 * the view invokes. Every state property has a public setter, so code holding this contract can
 * push values in, and change notification comes from INotifyPropertyChanged.
 */
using NorroNix.Dto;
using NorroNix.ViewModels.Base;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts.AtlasShield
{
    public interface IAtlasShieldViewModel : Base.IViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Both the getter and the setter are public: replacing the whole list reaches bindings
        /// only through a PropertyChanged event, while adds and removes on the current instance are
        /// reported by the collection itself.
        /// </summary>
        ObservableCollection<TrackerItemDto> AllTrackersList { get; set; }
        ICommand BackCommand { get; }
        int AllTimeBlockedTrackers { get; set; }
        ICommand ChangeProtocolCommand { get; }
        int DetectedTrackersCount { get; set; }
        ICommand DisableAtlasShieldBlockingCommand { get; }
        ICommand EnableAtlasShieldBlockingCommand { get; }
        ICommand GoToInfoViewCommand { get; }
        bool GrayOut { get; set; }
        bool IsAtlasShieldEnabled { get; set; }
        bool IsBlockingEnabled { get; set; }
        bool IsFreeUser { get; set; }
        bool IsTrackersExist { get; set; }
        bool IsVpnConnected { get; set; }
        bool IsWireGuardProtocolSelected { get; set; }
        ICommand OpenClearTrackersDialogCommand { get; }
        ICommand TurnOnAtlasShieldCommand { get; }
        ICommand TurnOnVpnCommand { get; }
    }
}
