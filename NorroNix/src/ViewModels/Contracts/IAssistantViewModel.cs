/*
 * Contract for the assistant page: flags for data breach and shield availability, activation and
 * attention state, plus commands that open the shield, the breach monitor and device protection.
 * It declares handlers for breach results, user detail changes and VPN connect and disconnect
 * messages.
 */
using System.Windows.Input;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.ViewModels.Base;

namespace NorroNix.ViewModels.Contracts;

public interface IAssistantViewModel : IViewModel, IMessageHandler<GetBreachesSuccessMessage>, IMessageHandler<UserDetailsChanged>, 
    IMessageHandler<VpnConnectedMessage>, IMessageHandler<VpnDisconnectedMessage>
{
    bool IsAttentionNeeded { get; set; }
    bool IsDataBreachActionNeeded { get; set; }
    bool IsDataBreachActivated { get; set; }
    bool IsDataProtected { get; set; }
    bool IsFreeUser { get; set; }
    bool IsAtlasShieldEnabled { get; set; }
    bool IsDataBreachAvailable { get; set; }
    bool IsAtlasShieldAvailable { get; set; }
    /// <summary>
    /// Settable as well as readable, so VPN state can be written directly or from the connect and
    /// disconnect handlers.
    /// </summary>
    bool IsVpnConnected { get;  set; }
    bool IsAtlasShieldBlockingEnabled { get; set; }
    ICommand OpenShieldCommand { get; }
    ICommand OpenDataBreachMonitorCommand { get; }
    ICommand OpenProtectMyDevicesCommand { get; }
}
