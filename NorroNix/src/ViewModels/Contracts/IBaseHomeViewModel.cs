/*
 * Contract for home-screen view models, declaring handlers for VPN connection lifecycle,
 * cancellation and auto-connect, server updates, data cap and used data, pause and resume,
 * feedback, banners, network status, IP range and remote-config messages. Beyond IViewModel it
 * adds only Subscribe and Unsubscribe, which let an owner attach and detach message handling
 * explicitly.
 */
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Messaging.Messages.DataCap;
using NorroNix.Domain.Messaging.Messages.UserFeedback;
using NorroNix.ViewModels.Base;


namespace NorroNix.ViewModels.Contracts
{
    public interface IBaseHomeViewModel : IViewModel,
        IMessageHandler<VpnConnectedMessage>,
        IMessageHandler<VpnDisconnectedMessage>,
        IMessageHandler<CantConnectVpn>,
        IMessageHandler<ConnectionBlocked>,
        IMessageHandler<ServersUpdated>,
        IMessageHandler<FirstConnectMessage>,
        IMessageHandler<VpnConnectingMessage>,
        IMessageHandler<UsedDataMessage>,
        IMessageHandler<ConnectCustomServer>,
        IMessageHandler<ConnectDisconnectVpn>,
        IMessageHandler<DataCapLimitMessage>,
        IMessageHandler<ShowBannerMessage>,
        IMessageHandler<PauseVpnConnectionMessage>,
        IMessageHandler<ResumeVpnConnectionMessage>,
        IMessageHandler<FeedbackEnteredMessage>,
        IMessageHandler<DisconnectVpnMessage>,
        IMessageHandler<BestConnectionInfoReceivedMessage>,
        IMessageHandler<NetworkStatusChangedMessage>,
        IMessageHandler<AutoConnectMessage>,
        IMessageHandler<CancelConnectionMessage>,
        IMessageHandler<NonRfcIpRangeMessage>,
        IMessageHandler<ShowRemoteConfigInfoMessage>
    {
        /// <summary>
        /// Unsubscribe is paired with Subscribe below; the two are meant to be called as a matching
        /// pair.
        /// </summary>
        void Unsubscribe();
        void Subscribe();
    }
}
