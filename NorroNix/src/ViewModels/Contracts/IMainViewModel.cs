/*
 * Contract for the main window view model, the widest handler set here: VPN status, dialogs and
 * notifications, kill switch failures, app update and installer checks, sign-in and sign-out,
 * quick connect window sizing, banners, and app close or restriction. It exposes the current page
 * as a nullable IViewModel plus a separate login view model, navigation commands, status flags,
 * and window state and visibility for binding.
 */
using System.Windows;
using System.Windows.Input;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.ViewModels.Base;
using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels.Contracts
{
    public interface IMainViewModel : IViewModel,
        IMessageHandler<CantConnectVpn>,
        IMessageHandler<UserShouldUpgradeAccount>,
        IMessageHandler<VpnConnectedMessage>,
        IMessageHandler<VerifyAppUpdate>,
        IMessageHandler<FailedToDownloadInstaller>,
        IMessageHandler<VpnDisconnectedMessage>,
        IMessageHandler<InfoDialogMessage>,
        IMessageHandler<OtherVpnConnectedInfoMessage>,
        IMessageHandler<ConnectionBlocked>,
        IMessageHandler<UserLoggedOut>,
        IMessageHandler<ShowNotificationMessage>,
        IMessageHandler<FailedEnableKillSwitch>,
        IMessageHandler<FailedDisableKillSwitch>,
        IMessageHandler<FailedChangeKillSwitchAddress>,
        IMessageHandler<UserDetailsChanged>,
        IMessageHandler<ShowingDialog>,
        IMessageHandler<ClosingDialog>,
        IMessageHandler<QuitAppMessage>,
        IMessageHandler<ViewModelMessage>,
        IMessageHandler<ShowTaskBarNotificationMessage>,
        IMessageHandler<ShowConfirmationDialog>,
        IMessageHandler<MinimizeApplicationMessage>,
        IMessageHandler<SignInSuccess>,
        IMessageHandler<FailedToVerifyInstaller>,
        IMessageHandler<VersionUnsupportedMessage>,
        IMessageHandler<UserSignedOut>,
        IMessageHandler<RootCertificateMissingMessage>,
        IMessageHandler<NewBannerActiveMessage>,
        IMessageHandler<ShowPauseConnectionDialog>,
        IMessageHandler<ShowStreamingInformationDialogMessage>,
        IMessageHandler<VpnStatusChangedMessage>,
        IMessageHandler<QuickConnectMaximizeMessage>,
        IMessageHandler<QuickConnectMinimizeMessage>,
        IMessageHandler<CloseQuickConnectMenuMessage>,
        IMessageHandler<ShowPremiumContentDialogMessage>,
        IMessageHandler<OpenUpgradeDialogMessage>,
        IMessageHandler<CloseApplicationMessage>,
        IMessageHandler<ApplicationRestrictionMessage>,
        IMessageHandler<ShowRemoteConfigInfoMessage>
    {
        ICommand ConnectDisconnectVpnCommand { get;  }
        ICommand CloseApplicationCommand { get;  }
        // Nullable by annotation, so callers and bindings must allow for no current page.
        IViewModel? CurrentPageViewModel { get;  }
        
        IViewModel LoginViewModel { get;  }
        ICommand GoHome { get; }
        ICommand GoPremium { get; }
        // Settable flag, so dialog handlers can set and clear it around what they show.
        bool GrayOut { get; set; }

        bool IsFreeUser { get; set; }
        bool IsNewerVersionAvailable { get; set; }
        bool IsNotificationPeriodStarted { get; set; }
        bool IsVpnConnected { get; set; }
        bool IsQuickConnectPopupOpen { get; set; }
        bool IsNewBannerActive { get; set; }
        ICommand OpenAssistant { get; }
        ICommand OpenReferralsCommand { get; }
        ICommand OpenFeedbackCommand { get; }
        // OpenSettings and OpenSupport are typed as MvvmLight RelayCommand rather than ICommand,
        // so callers can call RaiseCanExecuteChanged on them without a cast.
        RelayCommand OpenSettings { get; }
        RelayCommand OpenSupport { get; }
        // WindowState and WindowVisibility use WPF types and are settable, so the view model can
        // minimize, restore or hide the window through binding.
        WindowState WindowState { get; set; }
        Visibility WindowVisibility { get; set; }
    }
}
