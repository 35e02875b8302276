/*
 * Keeps a set of bindable status flags that summarise the user's protection state, and offers
 * three commands that publish navigation messages. Its flags are filled from two sources: handlers
 * for bus messages, and LoadContentAsync, which reads user details from the query service and
 * shield toggles from the settings service. The breach and user-details handlers set their own
 * flags and then call LoadContentAsync, which derives IsAttentionNeeded and IsDataProtected from
 * the combined state. The VPN handlers only switch IsVpnConnected. No other member feeds into the
 * derived flags.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Dto.Breaches;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Services;
using NorroNix.ViewModels.Base;
using GalaSoft.MvvmLight.Command;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using NorroNix.ViewModels.Contracts;

namespace NorroNix.ViewModels
{
    public class AssistantViewModel : ViewModelBase, IAssistantViewModel,
        IMessageHandler<GetBreachesSuccessMessage>, IMessageHandler<UserDetailsChanged>,
        IMessageHandler<VpnConnectedMessage>, IMessageHandler<VpnDisconnectedMessage>
    {
        private readonly IMessageBus _messageBus;
        private readonly ISettingsService _settingsService;
        private readonly IUserDetailsQueryService _userDetailsQueryService;

        private bool _isAtlasShieldAvailable;
        /// <summary>
        /// Every flag property follows this pattern: the setter raises a change notification only
        /// when the value really changes, so LoadContentAsync can assign all flags on each run
        /// without notifying bindings whose value stayed the same.
        /// </summary>
        public bool IsAtlasShieldAvailable
        {
            get => _isAtlasShieldAvailable;
            set
            {
                if (_isAtlasShieldAvailable != value)
                {
                    _isAtlasShieldAvailable = value;
                    RaisePropertyChanged(nameof(IsAtlasShieldAvailable));
                }
            }
        }

        private bool _isAtlasShieldBlockingEnabled;
        public bool IsAtlasShieldBlockingEnabled
        {
            get => _isAtlasShieldBlockingEnabled;
            set
            {
                if (_isAtlasShieldBlockingEnabled != value)
                {
                    _isAtlasShieldBlockingEnabled = value;
                    RaisePropertyChanged(nameof(IsAtlasShieldBlockingEnabled));
                }
            }
        }

        private bool _isAtlasShieldEnabled;
        public bool IsAtlasShieldEnabled
        {
            get => _isAtlasShieldEnabled;
            set
            {
                if (_isAtlasShieldEnabled != value)
                {
                    _isAtlasShieldEnabled = value;
                    RaisePropertyChanged(nameof(IsAtlasShieldEnabled));
                }
            }
        }

        private bool _isAttentionNeeded;
        public bool IsAttentionNeeded
        {
            get => _isAttentionNeeded;
            set
            {
                if (_isAttentionNeeded != value)
                {
                    _isAttentionNeeded = value;
                    RaisePropertyChanged(nameof(IsAttentionNeeded));
                }
            }
        }

        private bool _isDataBreachActionNeeded;
        public bool IsDataBreachActionNeeded
        {
            get => _isDataBreachActionNeeded;
            set
            {
                if (_isDataBreachActionNeeded != value)
                {
                    _isDataBreachActionNeeded = value;
                    RaisePropertyChanged(nameof(IsDataBreachActionNeeded));
                }
            }
        }

        private bool _isDataBreachActivated;
        public bool IsDataBreachActivated
        {
            get => _isDataBreachActivated;
            set
            {
                if (_isDataBreachActivated != value)
                {
                    _isDataBreachActivated = value;
                    RaisePropertyChanged(nameof(IsDataBreachActivated));
                }
            }
        }

        private bool _isDataBreachAvailable;
        public bool IsDataBreachAvailable
        {
            get => _isDataBreachAvailable;
            set
            {
                if (_isDataBreachAvailable != value)
                {
                    _isDataBreachAvailable = value;
                    RaisePropertyChanged(nameof(IsDataBreachAvailable));
                }
            }
        }

        private bool _isDataProtected;
        public bool IsDataProtected
        {
            get => _isDataProtected;
            set
            {
                if (_isDataProtected != value)
                {
                    _isDataProtected = value;
                    RaisePropertyChanged(nameof(IsDataProtected));
                }
            }
        }

        private bool _isFreeUser;
        public bool IsFreeUser
        {
            get => _isFreeUser;
            set
            {
                if (_isFreeUser != value)
                {
                    _isFreeUser = value;
                    RaisePropertyChanged(nameof(IsFreeUser));
                }
            }
        }

        private bool _isVpnConnected;
        public bool IsVpnConnected
        {
            get => _isVpnConnected;
            set
            {
                if (_isVpnConnected != value)
                {
                    _isVpnConnected = value;
                    RaisePropertyChanged(nameof(IsVpnConnected));
                }
            }
        }

        /// <summary>
        /// Sets only display defaults. It assigns no services, creates no commands and subscribes
        /// to no messages, so the three command properties stay null on this instance.
        /// </summary>
        public AssistantViewModel()
        {
            IsAttentionNeeded = true;
            IsAtlasShieldEnabled = false;
            IsDataBreachAvailable = true;
            IsAtlasShieldAvailable = true;
            IsAtlasShieldBlockingEnabled = false;
        }

        /// <summary>
        /// Stores the three services, then builds the commands, then registers this instance for
        /// the four message types it handles.
        /// </summary>
        public AssistantViewModel(IMessageBus messageBus, ISettingsService settingsService,
            IUserDetailsQueryService userDetailsQueryService)
        {
            _messageBus = messageBus;
            _settingsService = settingsService;
            _userDetailsQueryService = userDetailsQueryService;

            // Each command runs an async lambda that awaits the matching private method, which
            // publishes one ViewModelMessage on the bus.
            OpenShieldCommand = new RelayCommand(async () => await GoToAtlasShieldView());
            OpenDataBreachMonitorCommand = new RelayCommand(async () => await GoToDataBreachMonitorView());
            OpenProtectMyDevicesCommand = new RelayCommand(async () => await GoToProtectMyDevicesMonitorInfoView());

            messageBus.Subscribe<GetBreachesSuccessMessage>(this);
            messageBus.Subscribe<UserDetailsChanged>(this);
            messageBus.Subscribe<VpnConnectedMessage>(this);
            messageBus.Subscribe<VpnDisconnectedMessage>(this);
        }

        public ICommand OpenDataBreachMonitorCommand { get; }
        public ICommand OpenProtectMyDevicesCommand { get; }
        public ICommand OpenShieldCommand { get; }

        public Task HandleAsync(VpnConnectedMessage message)
        {
            // IsVpnConnected plays no part in IsAttentionNeeded or IsDataProtected, so neither VPN
            // handler calls LoadContentAsync.
            IsVpnConnected = true;
            return Task.CompletedTask;
        }

        public Task HandleAsync(VpnDisconnectedMessage message)
        {
            IsVpnConnected = false;
            return Task.CompletedTask;
        }

        public Task HandleAsync(GetBreachesSuccessMessage message)
        {
            // A null or empty breach list clears both breach flags. LoadContentAsync then sets
            // IsAttentionNeeded to true, because it is true whenever IsDataBreachActivated is
            // false.
            if (message.Breaches == null || !message.Breaches.Any())
            {
                IsDataBreachActivated = false;
                IsDataBreachActionNeeded = false;
                return LoadContentAsync();
            }

            // Activated means at least one entry has a non-empty Email. Action needed means at
            // least one entry holds a breach whose Resolved is exactly false. Example: with one
            // entry that has an email and a single unresolved breach, both flags become true, so
            // attention is needed.
            IsDataBreachActivated = message.Breaches.Any(s => !string.IsNullOrEmpty(s.Email));
            IsDataBreachActionNeeded = message.Breaches.Any(s => s.Breaches.Any(b => b.Resolved == false));

            // The attention and protection flags are worked out again from the new state.
            return LoadContentAsync();
        }

        /// <summary>
        /// Null details are ignored, so the tier and availability flags keep their previous values;
        /// new details work out the attention and protection flags again.
        /// </summary>
        public Task HandleAsync(UserDetailsChanged message)
        {
            if (message.UserDetails == null)
            {
                return Task.CompletedTask;
            }

            // LoadContentAsync assigns these three flags again from the query service. The message
            // values therefore last only until that query returns, or stay in place if it returns
            // null.
            IsFreeUser = message.UserDetails.GroupType == UserGroupType.Free;
            IsDataBreachAvailable = message.UserDetails.IsDataBreachAvailable;
            IsAtlasShieldAvailable = message.UserDetails.IsAtlasShieldAvailable;

            return LoadContentAsync();
        }

        public override async Task<bool> LoadContentAsync()
        {
            // The query cannot be cancelled. A null result returns false before any flag is
            // touched, so the attention and protection flags keep their earlier values.
            var user = await _userDetailsQueryService.GetUserDetailsAsync(CancellationToken.None);
            if (user == null) return false;

            IsFreeUser = user.GroupType == UserGroupType.Free;
            IsDataBreachAvailable = user.IsDataBreachAvailable;
            IsAtlasShieldAvailable = user.IsAtlasShieldAvailable;

            // Both shield toggles are read from the settings service only here, so a settings
            // change shows up only on the next run of this method.
            IsAtlasShieldEnabled = _settingsService.IsAtlasShieldEnabled;
            IsAtlasShieldBlockingEnabled = _settingsService.IsAtlasShieldBlockingEnabled;

            // Breach state comes only from GetBreachesSuccessMessage, so until one arrives both
            // flags are false and attention is needed. The breach and user details handlers run
            // this method again, so this value and IsDataProtected follow them.
            IsAttentionNeeded = IsDataBreachActionNeeded || !IsDataBreachActivated;

            // Free users are never shown as protected, whatever their other flags are.
            if (IsFreeUser)
            {
                IsDataProtected = false;
            }
            else if (IsDataBreachAvailable && !IsAtlasShieldAvailable)
            {
                // Breach monitoring is the only feature here. Because attention equals action
                // needed or not activated, this reduces to activated with no unresolved breach.
                IsDataProtected = IsDataBreachActivated && !IsAttentionNeeded;
            }
            else if (IsAtlasShieldAvailable && !IsDataBreachAvailable)
            {
                // Shield is the only feature here. Its blocking toggle and the breach state are
                // ignored.
                IsDataProtected = IsAtlasShieldEnabled;
            }
            else
            {
                // Both features are available, or neither is. The last clause makes the result
                // false when neither is available. Example: shield enabled, blocking enabled,
                // breach monitoring activated and no unresolved breach give true. A single
                // unresolved breach makes attention true and the result false.
                IsDataProtected = IsAtlasShieldEnabled && IsAtlasShieldBlockingEnabled && IsDataBreachActivated &&
                                  !IsAttentionNeeded && (IsDataBreachAvailable || IsAtlasShieldAvailable);
            }

            // True reports that user details were found and every flag was assigned.
            return true;
        }

        private async Task GoToAtlasShieldView()
        {
            // Publishes a ViewModelMessage naming AtlasShieldViewModel. It is awaited so the
            // command's lambda completes only after publishing.
            await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.AtlasShieldViewModel));
        }

        private async Task GoToDataBreachMonitorView()
        {
            // Does the same for DataBreachEmailListViewModel, the target of the breach monitor
            // command.
            await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.DataBreachEmailListViewModel));
        }

        private async Task GoToProtectMyDevicesMonitorInfoView()
        {
            // Does the same for ProtectMyDevicesViewModel, the target of the protect devices
            // command.
            await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.ProtectMyDevicesViewModel));
        }
    }
}
