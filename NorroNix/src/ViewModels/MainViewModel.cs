/*
 * Acts as the shell view model for the main window. It holds the current page, the login view
 * model, window state and visibility, and flags the view binds to, and it turns bus messages into
 * dialogs, toasts, in-app notifications, navigation and analytics. The constructor subscribes this
 * instance to its message types, and the handlers send window and dialog work through
 * `_dispatcher`. Message dialogs go through `ShowMessageDialog`, which returns false without
 * showing anything unless the window is visible and not minimized; several handlers therefore
 * restore the window first. `_showingDialog` and `IsFreeUser` are shared across handlers.
 * `_showingDialog` silences kill-switch warnings and analytics session toggling, and `IsFreeUser`
 * decides data-cap counting and which home page and quick-connect context are used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Extensions;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.Dispatcher;
using NorroNix.Enums;
using NorroNix.Extensions;
using NorroNix.Navigation;
using NorroNix.Services;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using NorroNix.ViewModels.Contracts.Referral;
using NorroNix.Views;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using MvvmDialogs;
using Notifications.Wpf.Core;

namespace NorroNix.ViewModels
{
    public class MainViewModel : ViewModelBase,
        IMainViewModel,
        IMessageHandler<CantConnectVpn>,
        IMessageHandler<SignInSuccess>,
        IMessageHandler<ConnectionBlocked>,
        IMessageHandler<VpnConnectedMessage>,
        IMessageHandler<VpnDisconnectedMessage>,
        IMessageHandler<InfoDialogMessage>,
        IMessageHandler<ShowNotificationMessage>,
        IMessageHandler<ShowTaskBarNotificationMessage>,
        IMessageHandler<ShowConfirmationDialog>,
        IMessageHandler<ShowRemoteConfigInfoMessage>,
        IMessageHandler<ShowStreamingInformationDialogMessage>,
        IMessageHandler<OtherVpnConnectedInfoMessage>,
        IMessageHandler<ShowPauseConnectionDialog>,
        IMessageHandler<VerifyAppUpdate>,
        IMessageHandler<FailedToDownloadInstaller>,
        IMessageHandler<FailedToVerifyInstaller>,
        IMessageHandler<FailedEnableKillSwitch>,
        IMessageHandler<FailedDisableKillSwitch>,
        IMessageHandler<FailedChangeKillSwitchAddress>,
        IMessageHandler<UserShouldUpgradeAccount>,
        IMessageHandler<UserDetailsChanged>,
        IMessageHandler<ShowingDialog>,
        IMessageHandler<ClosingDialog>,
        IMessageHandler<QuitAppMessage>,
        IMessageHandler<VersionUnsupportedMessage>,
        IMessageHandler<UserLoggedOut>,
        IMessageHandler<UserSignedOut>,
        IMessageHandler<RootCertificateMissingMessage>,
        IMessageHandler<ViewModelMessage>,
        IMessageHandler<NewBannerActiveMessage>,
        IMessageHandler<VpnStatusChangedMessage>,
        IMessageHandler<ShowPremiumContentDialogMessage>,
        IMessageHandler<OpenUpgradeDialogMessage>,
        IMessageHandler<QuickConnectMaximizeMessage>,
        IMessageHandler<QuickConnectMinimizeMessage>,
        IMessageHandler<CloseQuickConnectMenuMessage>,
        IMessageHandler<MinimizeApplicationMessage>,
        IMessageHandler<CloseApplicationMessage>,
        IMessageHandler<ApplicationRestrictionMessage>
    {
        // Passed unchanged to the data cap service when a free user's VPN connects.
        private const int DataCapCheckInterval = 10000;
        // Exit code used only by the quit path taken when no VPN is connected; the
        // unsupported-version path calls Shutdown without a code.
        private const int RegularExitCode = 1;
        private readonly IAnalyticsService _analyticsService;
        private readonly IBrowserService _browserService;
        private readonly IBusyStateService _busyStateService;
        private readonly IDataCapService _dataCapService;
        private readonly IDialogService _dialogService;
        private readonly IDispatcher _dispatcher;
        private readonly IKillSwitchService _killSwitchService;
        private readonly ILogger<MainViewModel> _logger;
        private readonly IMessageBus _messageBus;
        private readonly INotificationManager _notificationManager;
        private readonly ISettingsService _settingsService;
        private readonly IToastContentBuilder _toastContentBuilder;
        private readonly IUserDetailsQueryService _userDetailsQueryService;
        private readonly IViewModelLocator _viewModelLocator;
        private readonly IVpnConnectionManager _vpnConnectionManager;

        // A count of one lets only one in-app notification be displayed at a time; later ones wait
        // in `HandleAsync(ShowNotificationMessage)`.
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private bool _isPopupOpen;
        // Set while a modal message dialog or a `ShowingDialog`/`ClosingDialog` pair is active.
        // While it is true, kill-switch failure warnings are dropped and visibility changes do not
        // begin or end analytics sessions.
        private bool _showingDialog;
        // Text of the notification now on screen, or empty when none is shown; used to drop an
        // identical message that arrives meanwhile.
        private string _showingMessage = string.Empty;
        private WindowState _windowState;
        private Visibility _windowVisibility;
        private IViewModel currentPageViewModel;
        private bool grayOut;
        private bool isFreeUser;
        private bool isNewBannerActive;
        private bool isNewerVersionAvailable;
        private bool isNotificationPeriodStarted;
        private bool isVpnConnected;
        private IViewModel loginViewModel;
        private RelayCommand openSupport;

        public MainViewModel(ILogger<MainViewModel> logger, IViewModelLocator viewModelLocator,
            IMessageBus messageBus, IUserDetailsQueryService userDetailsQueryService, IDialogService dialogService,
            IDispatcher dispatcher,
            IBusyStateService busyStateService, IAnalyticsService analyticsService,
            INotificationManager notificationManager, ISettingsService settingsService,
            IKillSwitchService killSwitchService,
            IBrowserService browserService, IVpnConnectionManager vpnConnectionManager,
            IToastContentBuilder toastContentBuilder, IDataCapService dataCapService)
        {
            _logger = logger;
            _viewModelLocator = viewModelLocator;
            _userDetailsQueryService = userDetailsQueryService;
            _dialogService = dialogService;
            _dispatcher = dispatcher;
            _messageBus = messageBus;
            _busyStateService = busyStateService;
            _analyticsService = analyticsService;
            _notificationManager = notificationManager;
            _settingsService = settingsService;
            _killSwitchService = killSwitchService;
            _browserService = browserService;
            _vpnConnectionManager = vpnConnectionManager;
            _toastContentBuilder = toastContentBuilder;
            _dataCapService = dataCapService;

            // Each command starts its async work and returns to the caller at the first await, so
            // the UI thread is not held while navigation or dialogs load.
            GoHome = new RelayCommand(async () => { await GoToHomeAsync(); });
            OpenAssistant = new RelayCommand(async () => { await GoToAssistant(); });
            GoPremium = new RelayCommand(async () => { await GoToUpgradePage(); });
            ConnectDisconnectVpnCommand = new RelayCommand(async () => { await ConnectDisconnectVpnAsync(); });
            // Settings, support, referrals and feedback share `GoToView`, which clears the login
            // view and swaps the page under a busy state.
            OpenSettings = new RelayCommand(async () => { await GoToView<ISettingsViewModel>(); });
            OpenSupport = new RelayCommand(async () => { await GoToView<ISupportViewModel>(); });
            OpenReferralsCommand = new RelayCommand(async () => { await GoToView<IReferralViewModel>(); });
            OpenFeedbackCommand = new RelayCommand(async () => { await GoToView<IFeedbackViewModel>(); });

            CloseApplicationCommand = new RelayCommand(async () => { await CloseApplication(); });

            // Registers this instance with the bus for the message types handled below; without a
            // subscription, the matching HandleAsync overload is never reached.
            _messageBus.Subscribe(this as IMessageHandler<VerifyAppUpdate>);
            _messageBus.Subscribe(this as IMessageHandler<FailedToDownloadInstaller>);
            _messageBus.Subscribe(this as IMessageHandler<CantConnectVpn>);
            _messageBus.Subscribe(this as IMessageHandler<UserShouldUpgradeAccount>);
            _messageBus.Subscribe(this as IMessageHandler<VpnConnectedMessage>);
            _messageBus.Subscribe(this as IMessageHandler<VpnDisconnectedMessage>);
            _messageBus.Subscribe(this as IMessageHandler<InfoDialogMessage>);
            _messageBus.Subscribe(this as IMessageHandler<OtherVpnConnectedInfoMessage>);
            _messageBus.Subscribe(this as IMessageHandler<ConnectionBlocked>);
            _messageBus.Subscribe(this as IMessageHandler<ShowNotificationMessage>);
            _messageBus.Subscribe(this as IMessageHandler<FailedEnableKillSwitch>);
            _messageBus.Subscribe(this as IMessageHandler<FailedDisableKillSwitch>);
            _messageBus.Subscribe(this as IMessageHandler<FailedChangeKillSwitchAddress>);
            _messageBus.Subscribe(this as IMessageHandler<UserDetailsChanged>);
            _messageBus.Subscribe(this as IMessageHandler<ShowingDialog>);
            _messageBus.Subscribe(this as IMessageHandler<ClosingDialog>);
            _messageBus.Subscribe(this as IMessageHandler<QuitAppMessage>);
            _messageBus.Subscribe(this as IMessageHandler<UserLoggedOut>);
            _messageBus.Subscribe(this as IMessageHandler<ViewModelMessage>);
            _messageBus.Subscribe(this as IMessageHandler<ShowTaskBarNotificationMessage>);
            _messageBus.Subscribe(this as IMessageHandler<ShowConfirmationDialog>);
            _messageBus.Subscribe(this as IMessageHandler<ShowPauseConnectionDialog>);
            _messageBus.Subscribe(this as IMessageHandler<MinimizeApplicationMessage>);
            _messageBus.Subscribe(this as IMessageHandler<SignInSuccess>);
            _messageBus.Subscribe(this as IMessageHandler<FailedToVerifyInstaller>);
            _messageBus.Subscribe(this as IMessageHandler<VersionUnsupportedMessage>);
            _messageBus.Subscribe(this as IMessageHandler<UserSignedOut>);
            _messageBus.Subscribe(this as IMessageHandler<RootCertificateMissingMessage>);
            _messageBus.Subscribe(this as IMessageHandler<NewBannerActiveMessage>);
            _messageBus.Subscribe(this as IMessageHandler<VpnStatusChangedMessage>);
            _messageBus.Subscribe(this as IMessageHandler<ShowStreamingInformationDialogMessage>);
            _messageBus.Subscribe(this as IMessageHandler<QuickConnectMaximizeMessage>);
            _messageBus.Subscribe(this as IMessageHandler<QuickConnectMinimizeMessage>);
            _messageBus.Subscribe(this as IMessageHandler<CloseQuickConnectMenuMessage>);
            _messageBus.Subscribe(this as IMessageHandler<ShowPremiumContentDialogMessage>);
            _messageBus.Subscribe(this as IMessageHandler<OpenUpgradeDialogMessage>);
            _messageBus.Subscribe(this as IMessageHandler<CloseApplicationMessage>);
            _messageBus.Subscribe(this as IMessageHandler<ApplicationRestrictionMessage>);
            _messageBus.Subscribe(this as IMessageHandler<ShowRemoteConfigInfoMessage>);
        }

        public ICommand CloseApplicationCommand { get; }

        public ICommand ConnectDisconnectVpnCommand { get; }

        // The page shown in the main area. `ShowLoginScreen` and the restriction handler set it to
        // null while `LoginViewModel` is shown instead.
        public IViewModel CurrentPageViewModel
        {
            get => currentPageViewModel;
            set
            {
                if (Equals(currentPageViewModel, value))
                {
                    return;
                }

                currentPageViewModel = value;
                RaisePropertyChanged();
            }
        }

        public ICommand GoHome { get; }

        public ICommand GoPremium { get; }

        // True while a modal dialog is open or an update install is running, so the view can dim
        // the window behind it.
        public bool GrayOut
        {
            get => grayOut;
            set
            {
                if (grayOut == value)
                {
                    return;
                }

                grayOut = value;
                RaisePropertyChanged();
            }
        }

        // When true, the upgrade action opens the browser instead of the upgrade dialog; set from
        // remote config messages.
        public bool IsNotificationPeriodStarted
        {
            get => isNotificationPeriodStarted;
            set
            {
                if (isNotificationPeriodStarted == value)
                {
                    return;
                }

                isNotificationPeriodStarted = value;
                RaisePropertyChanged();
            }
        }

        // Derived from the user's group: any group other than Premium counts as free. This drives
        // data-cap counting, the streaming dialog variant and which home view model is subscribed.
        public bool IsFreeUser
        {
            get => isFreeUser;
            set
            {
                if (isFreeUser == value)
                {
                    return;
                }

                isFreeUser = value;
                RaisePropertyChanged();
            }
        }

        public bool IsNewBannerActive
        {
            get => isNewBannerActive;
            set
            {
                if (isNewBannerActive == value)
                {
                    return;
                }

                isNewBannerActive = value;
                RaisePropertyChanged();
            }
        }

        public bool IsNewerVersionAvailable
        {
            get => isNewerVersionAvailable;
            set
            {
                if (isNewerVersionAvailable == value)
                {
                    return;
                }

                isNewerVersionAvailable = value;
                RaisePropertyChanged();
            }
        }

        // Each real change records a tray_app_open or tray_app_close analytics event synchronously
        // via `SendPopupEvent` before the change is announced.
        public bool IsQuickConnectPopupOpen
        {
            get => _isPopupOpen;
            set
            {
                if (_isPopupOpen == value)
                {
                    return;
                }

                Set(ref _isPopupOpen, value);
                SendPopupEvent(value);
                RaisePropertyChanged();
            }
        }

        // Set by the VPN connected and disconnected handlers, not by the connect command.
        public bool IsVpnConnected
        {
            get => isVpnConnected;
            set
            {
                if (isVpnConnected == value)
                {
                    return;
                }

                isVpnConnected = value;
                RaisePropertyChanged();
            }
        }

        // True only when the window is visible and not minimized. `ShowMessageDialog` returns
        // false without showing anything when this is false, and the two setters below re-raise it
        // because it has no backing field.
        public bool IsWindowActive => WindowVisibility == Visibility.Visible &&
                                      WindowState != WindowState.Minimized;

        public IViewModel LoginViewModel
        {
            get => loginViewModel;
            set
            {
                if (Equals(loginViewModel, value))
                {
                    return;
                }

                loginViewModel = value;
                RaisePropertyChanged();
            }
        }

        public ICommand OpenAssistant { get; }

        public ICommand OpenFeedbackCommand { get; }

        public ICommand OpenReferralsCommand { get; }

        public RelayCommand OpenSettings { get; }

        // Unlike the other commands this one has a setter with change notification, but the
        // constructor is the only place in this class that assigns it.
        public RelayCommand OpenSupport
        {
            get => openSupport;
            set
            {
                if (Equals(openSupport, value))
                {
                    return;
                }

                openSupport = value;
                RaisePropertyChanged();
            }
        }

        // A real change begins an analytics session for Normal or Maximized and ends it for
        // Minimized, then announces `IsWindowActive` as well.
        public WindowState WindowState
        {
            get => _windowState;
            set
            {
                if (_windowState == value)
                {
                    return;
                }

                Set(ref _windowState, value);
                WindowStateChanged();
                RaisePropertyChanged("IsWindowActive");
                RaisePropertyChanged();
            }
        }

        // A real change begins or ends an analytics session unless a dialog is showing, then
        // announces `IsWindowActive`.
        public Visibility WindowVisibility
        {
            get => _windowVisibility;
            set
            {
                if (_windowVisibility == value)
                {
                    return;
                }

                Set(ref _windowVisibility, value);
                WindowVisibleChanged();
                RaisePropertyChanged("IsWindowActive");
                RaisePropertyChanged();
            }
        }

        // Free users get a dialog whose confirm button opens the upgrade page in the browser.
        // Other users get a single acknowledge button with no callback. Both are published as
        // `ShowConfirmationDialog`, which this class handles itself.
        public async Task HandleAsync(ShowStreamingInformationDialogMessage message)
        {
            if (IsFreeUser)
            {
                var showConfirmationDialogMessage = new ShowConfirmationDialog
                {
                    DialogTitle = Resources.Properties.Resources.Fastest4KVideo,
                    ConfirmationButtonContent = Resources.Properties.Resources.AccessVideoServers,
                    CancelButtonContent = Resources.Properties.Resources.NoThanks,
                    Description = Resources.Properties.Resources.Fastest4KVideoServersDescription,
                    DialogImage = ConfirmationDialogImage.Streaming,
                    PrimaryButtonCallback = () => Task.Run(() =>
                    {
                        // Runs on a thread-pool task so the dialog's button callback returns
                        // without waiting for the browser to start.
                        _browserService.OpenBrowser("https://vendor.example/get?utm_campaign=windows&utm_term=streaminglist");
                    })
                };

                await _messageBus.PublishAsync(showConfirmationDialogMessage);
            }
            else
            {
                var showConfirmationDialogMessage = new ShowConfirmationDialog
                {
                    DialogTitle = Resources.Properties.Resources.Fastest4KVideo,
                    ConfirmationButtonContent = Resources.Properties.Resources.GotIt,
                    Description = Resources.Properties.Resources.Fastest4KVideoServersDescription,
                    DialogImage = ConfirmationDialogImage.Streaming,
                    PrimaryButtonCallback = null
                };

                await _messageBus.PublishAsync(showConfirmationDialogMessage);
            }
        }

        public async Task HandleAsync(CantConnectVpn message)
        {
            // Recorded before the switch, so every reason is logged, including the silent
            // TunnelDiverged and Cancelled cases.
            _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("cant_connect_vpn",
                new KeyValuePair<string, string>("Reason",
                    EnumExtensions.GetName(message.Reason)),
                new KeyValuePair<string, string>("Protocol", message.ProtocolName),
                new KeyValuePair<string, string>("ServerName", message.ServerName))));

            // C# matches case labels by value, not position, so the default block placed first
            // still handles only reasons without their own label.
            switch (message.Reason)
            {
                case CantConnectReason.TunnelDiverged:
                    // TunnelDiverged is what the cancel button of the other-VPN dialog publishes,
                    // so that choice ends here without a second dialog.
                    return;

                default:
                {
                    // Restores a minimized window first because `ShowMessageDialog` would
                    // otherwise return false and show nothing.
                    if (WindowState == WindowState.Minimized)
                    {
                        await ShowWindowStateNormal();
                    }

                    IMessageDialogViewModel dialog =
                        _viewModelLocator.GetViewModel<IMessageDialogViewModel>();
                    dialog.Title = Resources.Properties.Resources.CantConnectVpn;
                    dialog.Message = BuildMessage(message);
                    Action onSuccess = null;
                    // A property pattern that matches only a Ras reason with ErrorCode 87. That
                    // case gets a Troubleshoot button whose confirmation opens a help article;
                    // every other reason gets a single Close button and `onSuccess` stays null.
                    if (message is { Reason: CantConnectReason.Ras, ErrorCode: 87 })
                    {
                        dialog.PrimaryButtonContent = Resources.Properties.Resources.Troubleshoot;
                        dialog.SecondaryButtonContent = Resources.Properties.Resources.Close;
                        onSuccess = () =>
                            _browserService.OpenBrowser(
                                "https://help.vendor.example/hc/en-us/articles/360018325660-How-to-fix-Parameter-is-incorrect-87-issue-on-Windows");
                    }
                    else
                    {
                        dialog.PrimaryButtonContent = Resources.Properties.Resources.Close;
                    }

                    // A true result (the primary button) runs `onSuccess` when one was set; false,
                    // a null dialog result or an inactive window does nothing more.
                    if (await ShowMessageDialog(dialog))
                    {
                        onSuccess?.Invoke();
                    }

                    break;
                }
                case CantConnectReason.KillSwitch:
                {
                    // A kill-switch failure shows no dialog; it only turns the kill switch off,
                    // and only if the setting says it is enabled.
                    if (_settingsService.IsKillSwitchEnabled)
                    {
                        await _killSwitchService.DisableKillSwitchAsync();
                    }

                    break;
                }
                case CantConnectReason.Cancelled:
                    break;
                case CantConnectReason.LostConnectionWithServer:
                    _ = Task.Run(() =>
                        _analyticsService.RecordEvent(new AnalyticsEvent("vpn_disconnect",
                            new KeyValuePair<string, string>("PingFailed", message.Message))));

                    // The lambda starts the publish on the UI thread and does not await it, so
                    // this handler continues once the publish has been started.
                    await _dispatcher.InvokeAsync(() =>
                    {
                        _messageBus.PublishAsync(new ShowNotificationMessage(Domain.Enums.NotificationArea.WindowArea)
                        {
                            Message = Resources.Properties.Resources.LostConnectionWithServer,
                            IsSuccess = false
                        });
                    }, DispatcherPriority.Normal);
                    break;
            }
        }

        public async Task HandleAsync(SignInSuccess message)
        {
            // The notification is published first and goes through this class's own notification
            // handler. Services are then initialized, and analytics is recorded last in the
            // background.
            await _messageBus.PublishAsync(new ShowNotificationMessage(Domain.Enums.NotificationArea.WindowArea)
            {
                Message = Resources.Properties.Resources.NotificationUserSignedIn,
                IsSuccess = true
            });

            await InitializeServices();
            _= Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("sign_in_success")));
        }

        public async Task HandleAsync(ConnectionBlocked message)
        {
            IOutOfDataDialogViewModel dialog =
                _viewModelLocator.GetViewModel<IOutOfDataDialogViewModel>();
            
            // Content is loaded before `ShowDialog`, which restores a minimized window; the
            // dialog's result is not used.
            await dialog.LoadContentAsync();

            await ShowDialog(dialog);
        }

        public async Task HandleAsync(InfoDialogMessage message)
        {
            // Clears any busy indicator before the modal dialog so it is not covered. The busy
            // state is then set again only while the chosen callback runs.
            await _busyStateService.ResetBusyStateAsync();

            IMessageDialogViewModel dialog = _viewModelLocator.GetViewModel<IMessageDialogViewModel>();

            dialog.Message = message.Message;
            dialog.Title = message.Title;
            dialog.PrimaryButtonContent = message.PrimaryButtonContent;
            dialog.SecondaryButtonContent = message.SecondaryButtonContent;
            dialog.InvertedButtons = message.InvertedButtons;
            dialog.ChoiceToRememberType = message.ChoiceToRememberType;
            dialog.DontShowThisMessageAgainChecked = message.DontShowThisMessageAgainChecked;

            // True runs `PrimaryButtonCallback`. Every false result, including a window that is
            // hidden or minimized so that no dialog appears, runs `SecondaryButtonCallback`.
            if (await ShowMessageDialog(dialog))
            {
                await _busyStateService.SetBusyStateAsync();

                if (message.PrimaryButtonCallback != null)
                {
                    await message.PrimaryButtonCallback();
                }

                await _busyStateService.ResetBusyStateAsync();
            }
            else
            {
                await _busyStateService.SetBusyStateAsync();

                if (message.SecondaryButtonCallback != null)
                {
                    await message.SecondaryButtonCallback();
                }

                await _busyStateService.ResetBusyStateAsync();
            }
        }

        public Task HandleAsync(UserShouldUpgradeAccount message)
        {
            // Recorded directly, not via `Task.Run`, and the returned value is discarded;
            // navigation to the upgrade page then runs on the dispatcher.
            _ = _analyticsService.RecordEvent(new AnalyticsEvent("premium_server_click",
                new KeyValuePair<string, string>("ServerName", message.ServerName)));

            return _dispatcher.InvokeAsync(async () => { await GoToUpgradePage(); }, DispatcherPriority.Normal);
        }

        public async Task HandleAsync(VpnConnectedMessage message)
        {
            // Set first so bindings update before the awaited service calls. For free users,
            // data-cap counting starts with `DataCapCheckInterval`.
            IsVpnConnected = true;
            if (IsFreeUser)
            {
                await _dataCapService.StartCountingAsync(DataCapCheckInterval);
            }

            await _messageBus.HandleAsync(new StartAtlasShieldCheckerCommand());
            // The interface name is read from the connection manager when the background task
            // runs, not from the message.
            _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("vpn_success",
                new KeyValuePair<string, string>("ServerName", message.ConnectionInfo.ServerName),
                new KeyValuePair<string, string>("ServerIp", message.ConnectionInfo.ServerIp),
                new KeyValuePair<string, string>("ProtocolType", _vpnConnectionManager.GetConnectedInterfaceName()))));
        }

        public async Task HandleAsync(VpnDisconnectedMessage message)
        {
            // Mirrors the connected handler: counting stops for free users and the shield checker
            // stops before `IsVpnConnected` becomes false.
            if (IsFreeUser)
            {
                await _dataCapService.StopCountingAsync();
            }

            await _messageBus.HandleAsync(new StopAtlasShieldCheckerCommand());

            IsVpnConnected = false;
        }

        public async Task HandleAsync(VerifyAppUpdate message)
        {
            IMessageDialogViewModel dialog =
                _viewModelLocator.GetViewModel<IMessageDialogViewModel>();

            dialog.Title = Resources.Properties.Resources.NewerVersionIsAvailable;
            dialog.Message =
                Resources.Properties.Resources.NewVersionAvailableWarningMessage;
            dialog.PrimaryButtonContent = Resources.Properties.Resources.Yes;
            dialog.SecondaryButtonContent = Resources.Properties.Resources.No;

            // On Yes, the window is dimmed and busy while the `InstallUpdate` command is awaited,
            // then restored. On No (or an inactive window), the newer-version flag is set here and
            // on the settings view model so both can show it.
            if (await ShowMessageDialog(dialog))
            {
                GrayOut = true;
                await _busyStateService.SetBusyStateAsync();
                await _messageBus.HandleAsync(new InstallUpdate());
                await _busyStateService.ResetBusyStateAsync();
                GrayOut = false;
            }
            else
            {
                IsNewerVersionAvailable = true;
                _viewModelLocator.GetViewModel<ISettingsViewModel>().IsNewerVersionAvailable = true;
            }
        }

        public Task HandleAsync(FailedToDownloadInstaller message)
        {
            IMessageDialogViewModel dialog = _viewModelLocator.GetViewModel<IMessageDialogViewModel>();

            dialog.Title = Resources.Properties.Resources.FailedToInstallUpdate;
            dialog.Message =
                Resources.Properties.Resources.FailedToInstallUpdateWarningMessage;
            dialog.PrimaryButtonContent = Resources.Properties.Resources.Ok;

            // Returns the dialog task directly; the Ok-only dialog's bool result is not inspected.
            return ShowMessageDialog(dialog);
        }

        public Task HandleAsync(FailedToVerifyInstaller message)
        {
            IMessageDialogViewModel dialog = _viewModelLocator.GetViewModel<IMessageDialogViewModel>();

            dialog.Title = Resources.Properties.Resources.FailedToInstallUpdate;
            dialog.Message = Resources.Properties.Resources.FailedToVerifyInstallerWarningMessage;
            dialog.PrimaryButtonContent = Resources.Properties.Resources.Ok;

            return ShowMessageDialog(dialog);
        }

        public async Task HandleAsync(UserLoggedOut message)
        {
            IMessageDialogViewModel dialog = _viewModelLocator.GetViewModel<IMessageDialogViewModel>();

            dialog.Title = Resources.Properties.Resources.LoggedOut;
            dialog.Message = Resources.Properties.Resources.SessionTimedOutYouWereLoggedOut;
            dialog.PrimaryButtonContent = Resources.Properties.Resources.Ok;
            dialog.InvertedButtons = true;

            // The dialog result is ignored; the login screen is shown afterwards even if the
            // dialog was skipped because the window was inactive.
            await ShowMessageDialog(dialog);

            await ShowLoginScreen();
        }

        public async Task HandleAsync(ShowNotificationMessage message)
        {
            // Dropped only when identical text is being displayed right now. For example, with "A"
            // on screen a second "A" is discarded, but two "A" messages queued behind a "B" are
            // both shown in turn.
            if (!string.IsNullOrEmpty(_showingMessage) && _showingMessage == message.Message)
            {
                return;
            }

            // Waits for the previous notification to finish, since `ShowAsync` is awaited for the
            // whole display time.
            await _semaphore.WaitAsync();
            _showingMessage = message.Message;

            await _notificationManager.ShowAsync(new NotificationContent
                {
                    Message = message.Message,
                    Type = message.IsSuccess
                        ? NotificationType.Success
                        : NotificationType.Error
                }, areaName: message.NotificationAreaName.GetName(),
                TimeSpan.FromMilliseconds(message.Message.MillisecondsToRead()));

            // Cleared before the semaphore is released, so the next waiter starts with no current
            // text recorded.
            _showingMessage = string.Empty;

            _semaphore.Release();
        }

        public Task HandleAsync(ShowTaskBarNotificationMessage message)
        {
            // For a minimized-only toast, the early return below skips it unless the window is
            // minimized and the quick-connect popup is closed.
            if (message.ShowOnlyInAppStateMinimized)
            {
                // Toasts marked minimized-only are suppressed unless the window is minimized, and
                // while the quick-connect popup is open.
                if (WindowState != WindowState.Minimized || IsQuickConnectPopupOpen)
                {
                    return Task.CompletedTask;
                }
            }

            // Other toasts are shown regardless of window state.
            _toastContentBuilder.ShowTaskBarNotification(message.Message, message.Title);
            return Task.CompletedTask;
        }

        public async Task HandleAsync(FailedEnableKillSwitch message)
        {
            // Skipped while a message dialog is open, so the warning does not stack on it, and
            // when the sender did not request a warning.
            if (_showingDialog || !message.ShowInfoWarning)
                return;

            // With InvertedButtons, `ShowMessageDialog`'s logging maps a true result to
            // `SecondaryButtonContent`. The Retry label therefore yields the true result that runs
            // `PrimaryButtonCallback`, which re-enables the kill switch with the message's server,
            // interface and host.
            await _messageBus.PublishAsync(new InfoDialogMessage
            {
                Title = Resources.Properties.Resources.KillSwitchWarning,
                Message =
                    $"{Resources.Properties.Resources.FailedTo} {Resources.Properties.Resources.Enable} {Resources.Properties.Resources.KillSwitch}. {Resources.Properties.Resources.CheckNorroNixWorker}",
                InvertedButtons = true,
                PrimaryButtonContent = Resources.Properties.Resources.Close,
                SecondaryButtonContent = Resources.Properties.Resources.Retry,
                PrimaryButtonCallback = async () =>
                {
                    await _killSwitchService.EnableKillSwitchAsync(message.ServerIp, message.NetworkInterfaceName,
                        message.HostAddress);
                }
            });
        }

        public async Task HandleAsync(FailedDisableKillSwitch message)
        {
            if (_showingDialog || !message.ShowInfoWarning)
                return;

            // Same inverted layout as the enable warning; Retry calls `DisableKillSwitchAsync`
            // again.
            await _messageBus.PublishAsync(new InfoDialogMessage
            {
                Title = Resources.Properties.Resources.KillSwitchWarning,
                Message =
                    $"{Resources.Properties.Resources.FailedTo} {Resources.Properties.Resources.Disable} {Resources.Properties.Resources.KillSwitch}. {Resources.Properties.Resources.CheckNorroNixWorker}",
                InvertedButtons = true,
                PrimaryButtonContent = Resources.Properties.Resources.Close,
                SecondaryButtonContent = Resources.Properties.Resources.Retry,
                PrimaryButtonCallback = () => _killSwitchService.DisableKillSwitchAsync()
            });
        }

        public async Task HandleAsync(FailedChangeKillSwitchAddress message)
        {
            if (_showingDialog || !message.ShowInfoWarning)
                return;

            // Same inverted layout; the warning text is the enable text, and Retry calls
            // `ChangeServerIpAsync` with the message's server, interface and host.
            await _messageBus.PublishAsync(new InfoDialogMessage
            {
                Title = Resources.Properties.Resources.KillSwitchWarning,
                Message =
                    $"{Resources.Properties.Resources.FailedTo} {Resources.Properties.Resources.Enable} {Resources.Properties.Resources.KillSwitch}. {Resources.Properties.Resources.CheckNorroNixWorker}",
                InvertedButtons = true,
                PrimaryButtonContent = Resources.Properties.Resources.Close,
                SecondaryButtonContent = Resources.Properties.Resources.Retry,
                PrimaryButtonCallback = () =>
                    _killSwitchService.ChangeServerIpAsync(message.ServerIp, message.NetworkInterfaceName,
                        message.HostAddress)
            });
        }

        public async Task HandleAsync(UserDetailsChanged message)
        {
            // A null details object leaves the current page and subscriptions as they are.
            if (message.UserDetails == null)
            {
                return;
            }

            // Any group other than Premium is treated as free. Free users also get Atlas Shield
            // blocking turned off in settings after the free home is shown.
            IsFreeUser = message.UserDetails.GroupType != UserGroupType.Premium;
            if (message.UserDetails.GroupType == UserGroupType.Premium)
            {
                await GoToPremiumHome();
            }
            else
            {
                await GoToFreeHome();
                await _settingsService.SetIsAtlasShieldBlockingEnabled(false);
            }

            // Runs after navigation so that only the home view model matching the new tier stays
            // subscribed.
            SubscribeHomeMessages();
        }

        public Task HandleAsync(ShowingDialog message)
        {
            // Set before hiding the window so that `WindowVisibleChanged` skips ending the
            // analytics session.
            _showingDialog = true;
            WindowVisibility = Visibility.Hidden;
            return Task.CompletedTask;
        }

        public Task HandleAsync(ClosingDialog message)
        {
            // Cleared before the window becomes visible, so this visibility change does begin a
            // session. Setting Normal afterwards also begins one if the window was minimized.
            _showingDialog = false;
            WindowVisibility = Visibility.Visible;
            WindowState = WindowState.Normal;
            return Task.CompletedTask;
        }

        public async Task HandleAsync(QuitAppMessage message)
        {
            // Without a VPN connection, shutdown is queued on the dispatcher with
            // `RegularExitCode` and a background-running toast is shown; no confirmation is asked.
            if (!message.IsVpnConnected)
            {
                await _dispatcher.InvokeAsync(() => { Application.Current.Shutdown(RegularExitCode); },
                    DispatcherPriority.Normal);
                _toastContentBuilder.ShowTaskBarNotification(
                    Resources.Properties.Resources.NorroNixServiceRunningInTheBackground,
                    Resources.Properties.Resources.Attention);
                return;
            }

            // Restores the window so the confirmation can appear; `ShowMessageDialog` skips
            // dialogs while minimized.
            if (WindowState == WindowState.Minimized)
            {
                await _dispatcher.InvokeAsync(() => Application.Current?.MainWindow?.Show(),
                    DispatcherPriority.Normal);

                WindowState = WindowState.Normal;
            }

            // Yes disconnects, shows the toast, then sends `QuitApplicationCommand`. No (or a
            // skipped dialog, with no secondary callback) leaves the app and VPN running.
            await _messageBus.PublishAsync(new InfoDialogMessage
            {
                Title = Resources.Properties.Resources.VpnWillBeDisconnected,
                Message = Resources.Properties.Resources.VpnWillBeTerminated + " " +
                          Resources.Properties.Resources.DoYouWantToContinue,
                PrimaryButtonContent = Resources.Properties.Resources.Yes,
                SecondaryButtonContent = Resources.Properties.Resources.No,
                PrimaryButtonCallback = async () =>
                {
                    await _messageBus.HandleAsync(new DisconnectVpn());
                    _toastContentBuilder.ShowTaskBarNotification(
                        Resources.Properties.Resources.NorroNixServiceRunningInTheBackground,
                        Resources.Properties.Resources.Attention);
                    await _messageBus.HandleAsync(new QuitApplicationCommand());
                }
            });
        }

        public async Task HandleAsync(ViewModelMessage message)
        {
            await _busyStateService.SetBusyStateAsync();

            // Unlike `GoToView`, this initializes and loads the view model before swapping it in,
            // and it does not clear `LoginViewModel`.
            IViewModel viewModel = _viewModelLocator.GetViewModel(message.ViewModel);
            await viewModel.Initialize();
            await viewModel.LoadContentAsync();

            // Send priority places the swap ahead of normal-priority dispatcher work.
            await _dispatcher.InvokeAsync(() => { CurrentPageViewModel = viewModel; },
                DispatcherPriority.Send);
            await _busyStateService.ResetBusyStateAsync();
        }

        public async Task HandleAsync(ShowConfirmationDialog message)
        {
            IConfirmationDialogViewModel dialog =
                _viewModelLocator.GetViewModel<IConfirmationDialogViewModel>();
            dialog.Title = message.DialogTitle;
            dialog.ConfirmationButtonContent = message.ConfirmationButtonContent;
            dialog.CancelButtonContent = message.CancelButtonContent;
            dialog.Description = message.Description;
            dialog.DialogImage = message.DialogImage;
            dialog.InvertedButtons = message.InvertedButtons;

            // `ShowDialog` restores a minimized window and does not check `IsWindowActive`, so
            // confirmation dialogs appear even when the app was minimized.
            if (await ShowDialog(dialog))
            {
                // The message's `DoNotShowBusyState` decides whether the callback runs under the
                // busy indicator.
                await ExecuteButtonCallback(message.PrimaryButtonCallback, message.DoNotShowBusyState);
            }
            else
            {
                await ExecuteButtonCallback(message.SecondaryButtonCallback, message.DoNotShowBusyState);
            }
        }

        public Task HandleAsync(MinimizeApplicationMessage message)
        {
            // Setting Minimized ends the analytics session through `WindowStateChanged` before the
            // app_close event is recorded.
            WindowState = WindowState.Minimized;
            _ = Task.Run(() =>
                _analyticsService.RecordEvent(new AnalyticsEvent("app_close",
                    new KeyValuePair<string, string>("Action", "minimize"))));
            return Task.CompletedTask;
        }

        public async Task HandleAsync(CloseApplicationMessage message)
        {
            // With minimize-to-tray enabled, the window is hidden and minimized and a toast says
            // the app keeps running. Otherwise `QuitApplicationCommand` is sent.
            if (_settingsService.IsMinimizeEnabled)
            {
                WindowVisibility = Visibility.Hidden;
                WindowState = WindowState.Minimized;
                _toastContentBuilder.ShowTaskBarNotification(
                    Resources.Properties.Resources.NorroNixRunningInTheBackground, string.Empty);

                _ = Task.Run(() =>
                    _analyticsService.RecordEvent(new AnalyticsEvent("app_close",
                        new KeyValuePair<string, string>("Action", "closeToTray"))));
            }
            else
            {
                await CloseApplication();
            }
        }

        public async Task HandleAsync(VersionUnsupportedMessage message)
        {
            IMessageDialogViewModel dialog =
                _viewModelLocator.GetViewModel<IMessageDialogViewModel>();

            dialog.Title = Resources.Properties.Resources.VersionNoLongerSupported;
            dialog.Message =
                Resources.Properties.Resources.DownloadAndInstallNewVersion;
            dialog.PrimaryButtonContent = Resources.Properties.Resources.Yes;
            dialog.SecondaryButtonContent = Resources.Properties.Resources.No;

            // Both answers end in shutdown at Background priority; Yes first runs `InstallUpdate`
            // under a dimmed, busy window.
            if(await ShowMessageDialog(dialog))
            {
                GrayOut = true;
                await _busyStateService.SetBusyStateAsync();
                await _messageBus.HandleAsync(new InstallUpdate());
                await _busyStateService.ResetBusyStateAsync();
                GrayOut = false;
                await _dispatcher.InvokeAsync(() => { Application.Current.Shutdown(); }, DispatcherPriority.Background);
            }
            else
            {
                await _dispatcher.InvokeAsync(() => { Application.Current.Shutdown(); }, DispatcherPriority.Background);
            }
        }

        public async Task HandleAsync(UserSignedOut message)
        {
            await ShowLoginScreen();
        }

        public async Task HandleAsync(RootCertificateMissingMessage message)
        {
            // The primary button opens the download page in the browser on a background task; the
            // secondary button only closes the dialog.
            var msg = new InfoDialogMessage
            {
                Message = Resources.Properties.Resources.CertificateMissingMessage,
                Title = Resources.Properties.Resources.ReinstallTheApp,
                PrimaryButtonContent = Resources.Properties.Resources.DownloadApplication,
                PrimaryButtonCallback = () => Task.Run(() => _browserService.OpenBrowser("https://vendor.example/download")),
                SecondaryButtonContent = Resources.Properties.Resources.Close
            };

            await _messageBus.PublishAsync(msg);
        }

        public Task HandleAsync(NewBannerActiveMessage message)
        {
            // Any banner other than None counts as active.
            IsNewBannerActive = message.DiscountBanner != DiscountBanner.None;
            return Task.CompletedTask;
        }

        public async Task HandleAsync(ShowPauseConnectionDialog message)
        {
            IPauseDialogViewModel dialog =
                _viewModelLocator.GetViewModel<IPauseDialogViewModel>();
            // Copies the message's time-selection flag into the pause dialog; the dialog result is
            // ignored.
            dialog.IsSetTimeSelected = message.IsSetTimeSelected;
            await ShowDialog(dialog);
        }

        public async Task HandleAsync(VpnStatusChangedMessage message)
        {
            // Only Disconnected and Connected produce toasts; other statuses do nothing. The
            // toasts are minimized-only, so the taskbar handler drops them while the window is in
            // view.
            switch (message.Status)
            {
                case VpnStatus.Disconnected:
                    await _messageBus.PublishAsync(new ShowTaskBarNotificationMessage
                    {
                        Title = Resources.Properties.Resources.ToastVpnDisconnectedTitle,
                        Message = Resources.Properties.Resources.ToastVpnDisconnectedMessage,
                        ShowOnlyInAppStateMinimized = true
                    });
                    break;
                case VpnStatus.Connected:
                    await _messageBus.PublishAsync(new ShowTaskBarNotificationMessage
                    {
                        Title = Resources.Properties.Resources.ToastVpnConnectedTitle,
                        Message =
                            $"{Resources.Properties.Resources.ToastVpnConnectedMessageIntro} {message.ServerName}. {Resources.Properties.Resources.ToastVpnConnectedMessageEnd}",
                        ShowOnlyInAppStateMinimized = true
                    });
                    break;
            }
        }

        public Task HandleAsync(QuickConnectMinimizeMessage message)
        {
            // The assignment closes the popup, and its value (false) becomes the completed task's
            // result.
            return Task.FromResult(IsQuickConnectPopupOpen = false);
        }

        public async Task HandleAsync(QuickConnectMaximizeMessage message)
        {
            // Ignored unless the application's main window is a MainView.
            if (Application.Current.MainWindow is not MainView)
            {
                return;
            }

            await ShowWindowStateNormal();
        }

        public async Task HandleAsync(OtherVpnConnectedInfoMessage message)
        {
            if (WindowState == WindowState.Minimized)
            {
                await ShowWindowStateNormal();
            }

            // Continue only records analytics. Cancel publishes `CantConnectVpn` with
            // TunnelDiverged, which that handler logs and then ends without a dialog.
            await _messageBus.PublishAsync(new InfoDialogMessage
            {
                Message =
                    $"{Resources.Properties.Resources.YouAlreadyHave} {message.AdapterName} {Resources.Properties.Resources.Connected}{Environment.NewLine}{Resources.Properties.Resources.ToProceedWithAtlasPressContinue}",
                Title = Resources.Properties.Resources.CantConnectToNorroNix,
                PrimaryButtonContent = Resources.Properties.Resources.Continue,
                SecondaryButtonContent = Resources.Properties.Resources.Cancel,
                PrimaryButtonCallback = () => Task.Run(() =>
                    _analyticsService.RecordEvent(new AnalyticsEvent("cant_connect_pop_up_continue"))),
                SecondaryButtonCallback = async () =>
                {
                    await _messageBus.PublishAsync(new CantConnectVpn(CantConnectReason.TunnelDiverged));

                    _ = Task.Run(() =>
                        _analyticsService.RecordEvent(new AnalyticsEvent("cant_connect_pop_up_cancel")));
                }
            });
        }

        public Task HandleAsync(CloseQuickConnectMenuMessage message)
        {
            // Closing the popup records a tray_app_close event when it was open.
            IsQuickConnectPopupOpen = false;
            return Task.CompletedTask;
        }

        public async Task HandleAsync(ShowPremiumContentDialogMessage message)
        {
            IPremiumContentDialogViewModel dialog =
                _viewModelLocator.GetViewModel<IPremiumContentDialogViewModel>();

            dialog.Title = message.Title;
            dialog.Description = message.Description;
            dialog.AnalyticsEvent = message.AnalyticsEvent;
            dialog.DialogImage = message.DialogImage;
            dialog.Url = message.Url;
            await ShowDialog(dialog);
        }

        public async Task HandleAsync(OpenUpgradeDialogMessage message)
        {
            await GoToUpgradePage();
        }

        public async Task HandleAsync(ApplicationRestrictionMessage message)
        {
            // Follows the same steps as `ShowLoginScreen`, but puts the login view model on its
            // application-restriction step after its content loads.
            await _busyStateService.SetBusyStateAsync();

            ILoginDialogViewModel viewModel = _viewModelLocator.GetViewModel<ILoginDialogViewModel>();
            await viewModel.LoadContentAsync();
            viewModel.CurrentStep = CurrentLoginStep.ApplicationRestriction;

            await _dispatcher.InvokeAsync(() => { LoginViewModel = viewModel; }, DispatcherPriority.Send);
            CurrentPageViewModel = null;
            await _busyStateService.ResetBusyStateAsync();
        }

        public Task HandleAsync(ShowRemoteConfigInfoMessage message)
        {
            IsNotificationPeriodStarted = message.IsNotificationPeriodStarted;

            return Task.CompletedTask;
        }

        public override async Task<bool> Initialize()
        {
            // False means the login screen is now shown and services are not initialized here;
            // `HandleAsync(SignInSuccess)` initializes them after sign-in.
            var loggedIn = await GoToHomeAsync();
            if (loggedIn)
            {
                await InitializeServices();

                // Auto-connect runs once the home page is up: to the stored server, or the fastest
                // when none is stored (its Id is 0).
                if (_settingsService.IsAutoConnectEnabled)
                {
                    var server = await _settingsService.GetCustomServer(CustomConnectionServerType.AutoConnect);
                    await _messageBus.PublishAsync(new AutoConnectMessage(server.Id == 0 ? null : server));
                }
            }

            // Returns true whether or not a user was logged in.
            return true;
        }

        private static string BuildMessage(CantConnectVpn message)
        {
            // Ras text embeds the code and message, as in `CantConnectVpn (RasError:<code>.
            // "<message>")` followed by the support hint. Reasons without an arm get only the
            // generic text.
            return message.Reason switch
            {
                CantConnectReason.NoUserInformation => $"{Resources.Properties.Resources.CantConnectVpn} {Resources.Properties.Resources.CantRetrieveUserInfo} {Resources.Properties.Resources.ContactSupportOrTryAgain}",
                CantConnectReason.FailedToCreateWireGuardTunnel => Resources.Properties.Resources.FailedToCreateWireGuardTunnel + " " + Resources.Properties.Resources.CheckNorroNixWorker,
                CantConnectReason.NoServerInformation => $"{Resources.Properties.Resources.CantConnectVpn} {Resources.Properties.Resources.CantRetrieveServerInfo} {Resources.Properties.Resources.ContactSupportOrTryAgain}",
                CantConnectReason.Ras => $"{Resources.Properties.Resources.CantConnectVpn} ({Resources.Properties.Resources.RasError}:{message.ErrorCode}. \"{message.Message}\") {Resources.Properties.Resources.ContactSupportOrTryAgain}",
                CantConnectReason.UnableToCreateKs => $"{Resources.Properties.Resources.CantConnectVpn}. {Resources.Properties.Resources.ContactSupportOrTryAgain} {Resources.Properties.Resources.ErrorDescription}: \"{message.Message}\".",
                _ => Resources.Properties.Resources.CantConnectVpn + ". " + Resources.Properties.Resources.ContactSupportOrTryAgain,
            };
        }

        private async Task CloseApplication()
        {
            await _messageBus.HandleAsync(new QuitApplicationCommand());
        }

        private async Task ConnectDisconnectVpnAsync()
        {
            await _messageBus.PublishAsync(new ConnectDisconnectVpn());
        }

        private async Task ExecuteButtonCallback(Func<Task> buttonCallback, bool doNotShowBusyState)
        {
            // A null callback does nothing, including no busy toggling.
            if (buttonCallback != null)
            {
                if (!doNotShowBusyState)
                {
                    await _busyStateService.SetBusyStateAsync();
                }
                await buttonCallback();
                if (!doNotShowBusyState)
                {
                    await _busyStateService.ResetBusyStateAsync();
                }
            }
        }

        private async Task GoToAssistant()
        {
            // An expired service sends the user to the upgrade flow instead of the assistant.
            if (await _userDetailsQueryService.IsUserServiceExpired())
            {
                await GoToUpgradePage();
                return;
            }

            await GoToView<IAssistantViewModel>();
        }

        private async Task GoToFreeHome()
        {
            // The page is swapped first; the quick-connect data context message follows.
            await GoToView<IFreeHomeViewModel>();
            await _messageBus.PublishAsync(new FreeQuickConnectDataContextMessage());
        }

        private async Task<bool> GoToHomeAsync()
        {
            var user = await _userDetailsQueryService.GetUserDetailsAsync(CancellationToken.None);
            // A missing user or an empty Guid counts as logged out.
            if (string.IsNullOrEmpty(user?.Guid))
            {
                await ShowLoginScreen();
                return false;
            }

            var loggedUserType = Enum.GetName(typeof(UserGroupType), user.GroupType);
            _logger.LogInformation($"{loggedUserType} User:{user.Guid}.");

            // Same tier rule as `UserDetailsChanged`, but this path does not call
            // `SubscribeHomeMessages` or change Atlas Shield settings.
            IsFreeUser = user.GroupType != UserGroupType.Premium;
            if (user.GroupType == UserGroupType.Premium)
            {
                await GoToPremiumHome();
            }
            else
            {
                await GoToFreeHome();
            }

            return true;
        }

        private async Task GoToPremiumHome()
        {
            await GoToView<IPremiumHomeViewModel>();
            await _messageBus.PublishAsync(new PremiumQuickConnectDataContextMessage());
        }

        private async Task GoToUpgradePage()
        {
            // The popup state is read when the background task runs, choosing tray_upgrade or
            // main_upgrade.
            _ = Task.Run(() =>
                IsQuickConnectPopupOpen
                    ? _analyticsService.RecordEvent(new AnalyticsEvent("tray_upgrade"))
                    : _analyticsService.RecordEvent(new AnalyticsEvent("main_upgrade")));

            // During the notification period the browser opens instead of the dialog, and the
            // method returns before any dialog is created.
            if (IsNotificationPeriodStarted)
            {
                _browserService.OpenBrowser("https://vendor.example/get?utm_campaign=windows&utm_term=upgrade_screen");
                return;
            }

            IUpgradeDialogViewModel dialog = _viewModelLocator.GetViewModel<IUpgradeDialogViewModel>();
            await dialog.LoadContentAsync();

            // Unlike `ShowDialog`, this neither restores a minimized window nor toggles `GrayOut`.
            await _dispatcher.InvokeAsync(() => { _dialogService.ShowDialog(this, dialog); },
                DispatcherPriority.Normal);
        }

        private async Task GoToView<T>() where T : IViewModel
        {
            await _busyStateService.SetBusyStateAsync();

            T viewModel = _viewModelLocator.GetViewModel<T>();

            // The login view is cleared so the page becomes visible. The page is assigned before
            // `Initialize` and `LoadContentAsync`, so it appears while still loading under the
            // busy indicator.
            if (LoginViewModel != null) LoginViewModel = null;
            CurrentPageViewModel = viewModel;
            await viewModel.Initialize();
            // `ConfigureAwait(false)` lets the busy reset below continue off the UI thread.
            await viewModel.LoadContentAsync().ConfigureAwait(false);

            await _busyStateService.ResetBusyStateAsync();
        }

        private async Task InitializeServices()
        {
            // Service initialization is awaited before the first-time action command, so that
            // command runs against initialized services.
            await _messageBus.HandleAsync(new InitializeServiceCommand());

            await _messageBus.HandleAsync(new FirstTimeActionCommand());
        }

        private void SendPopupEvent(bool isPopupOpen)
        {
            _analyticsService.RecordEvent(new AnalyticsEvent(isPopupOpen ? "tray_app_open" : "tray_app_close"));
        }

        private async Task<bool> ShowDialog(IModalDialogViewModel viewModel)
        {
            if (WindowState == WindowState.Minimized)
            {
                await ShowWindowStateNormal();
            }

            // Starts as false so a dispatcher call that never assigns it reads as "not confirmed".
            bool? result = false;
            await _dispatcher.InvokeAsync(() =>
            {
                GrayOut = true;
                // Blocks inside the dispatcher call until the modal closes; `GrayOut` brackets it.
                // A null result is returned as false.
                result = _dialogService.ShowDialog(this, viewModel);
                GrayOut = false;
            }, DispatcherPriority.Normal);

            return result ?? false;
        }

        private async Task ShowLoginScreen()
        {
            await _busyStateService.SetBusyStateAsync();

            ILoginDialogViewModel viewModel = _viewModelLocator.GetViewModel<ILoginDialogViewModel>();
            await viewModel.LoadContentAsync();

            // Send priority puts the login view in place before `CurrentPageViewModel` is cleared
            // outside the dispatcher.
            await _dispatcher.InvokeAsync(() => { LoginViewModel = viewModel; }, DispatcherPriority.Send);
            CurrentPageViewModel = null;
            await _busyStateService.ResetBusyStateAsync();
        }

        private async Task<bool> ShowMessageDialog(IMessageDialogViewModel viewModel)
        {
            bool? result = false;

            // A hidden or minimized window returns false at once: no dialog is shown and no
            // analytics event is recorded. Callers treat that like the secondary choice.
            if (!IsWindowActive)
            {
                return false;
            }

            await _dispatcher.InvokeAsync(() =>
            {
                GrayOut = true;
                // Marks a dialog as open while the modal runs, which suppresses kill-switch
                // warnings and visibility-driven session changes.
                _showingDialog = true;

                result = _dialogService.ShowDialog(this, viewModel);

                _showingDialog = false;
                GrayOut = false;
            }, DispatcherPriority.Normal);

            // The logged user_action is chosen from the result and InvertedButtons. For example,
            // false with InvertedButtons logs `PrimaryButtonContent`, and true without
            // InvertedButtons also logs `PrimaryButtonContent`. A null result is not `false`, so
            // it is logged like true even though the method returns false.
            _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("message_dialog",
                new KeyValuePair<string, string>("message_title", viewModel.Title),
                new KeyValuePair<string, string>("language", _settingsService.Language.GetName()),
                new KeyValuePair<string, string>("do_not_show",
                    viewModel.DontShowThisMessageAgainChecked.ToString()),
                new KeyValuePair<string, string>("user_action",
                    result is false
                        ? viewModel.InvertedButtons ? viewModel.PrimaryButtonContent : viewModel.SecondaryButtonContent
                        : viewModel.InvertedButtons
                            ? viewModel.SecondaryButtonContent
                            : viewModel.PrimaryButtonContent))));

            return result ?? false;
        }

        private async Task ShowWindowStateNormal()
        {
            // Shows the main window, sets Normal (which begins an analytics session if the state
            // changed), then activates the window.
            await _dispatcher.InvokeAsync(() => Application.Current?.MainWindow?.Show(), DispatcherPriority.Background);

            WindowState = WindowState.Normal;

            await _dispatcher.InvokeAsync(() => Application.Current?.MainWindow?.Activate(), DispatcherPriority.Background);

            //Workaround to fix loading problem with popup
            await Task.Delay(100);

            // Closes the quick-connect popup after the delay, recording tray_app_close if it was
            // open.
            IsQuickConnectPopupOpen = false;
        }

        private void SubscribeHomeMessages()
        {
            var premiumHomeViewModel = _viewModelLocator.GetViewModel<IPremiumHomeViewModel>();
            var freeHomeViewModel = _viewModelLocator.GetViewModel<IFreeHomeViewModel>();

            // Both home view models are unsubscribed before the one matching `IsFreeUser` is
            // subscribed, so a repeat call or a tier change leaves one of them subscribed.
            if (IsFreeUser)
            {
                premiumHomeViewModel.Unsubscribe();
                freeHomeViewModel.Unsubscribe();

                freeHomeViewModel.Subscribe();
                return;
            }

            freeHomeViewModel.Unsubscribe();
            premiumHomeViewModel.Unsubscribe();

            premiumHomeViewModel.Subscribe();
        }

        private void WindowStateChanged()
        {
            // Normal and Maximized begin an analytics session and Minimized ends it; the returned
            // tasks are discarded.
            _ = WindowState switch
            {
                WindowState.Normal => _analyticsService.BeginSessionAsync(),
                WindowState.Maximized => _analyticsService.BeginSessionAsync(),
                WindowState.Minimized => _analyticsService.EndSessionAsync()
            };
        }

        private void WindowVisibleChanged()
        {
            // Windows Session has already started if we are showing MessageDialog
            if (_showingDialog)
            {
                return;
            }

            // Only Visible and Hidden change the session; Collapsed does nothing.
            switch (WindowVisibility)
            {
                case Visibility.Visible:
                    _analyticsService.BeginSessionAsync();
                    break;
                case Visibility.Hidden:
                    _analyticsService.EndSessionAsync();
                    break;
            }
        }
    }
}
