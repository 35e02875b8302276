/*
 * Contract for the device-protection page that sends a link to an email; IsSendButtonDisabled and
 * CountdownTimer are separate settable values, and success or failure arrives as messages.
 */
using System.Windows.Input;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.ViewModels.Base;

namespace NorroNix.ViewModels.Contracts;

public interface IProtectMyDevicesViewModel : IViewModel, IMessageHandler<ProtectDevicesLinkSentSuccessfullyMessage>, 
    IMessageHandler<ProtectDevicesLinkSendingFailedMessage>
{
    ICommand BackCommand { get; }
    ICommand SendLinkCommand { get; }
    string Email { get; set; }
    bool IsSendButtonDisabled { get; set; }
    int CountdownTimer { get; set; }
}
