/*
 * Contract for a modal out-of-data dialog with referral, upgrade and close commands; DataCapLimit
 * is read-only here, beside a DataCapLimitMessage handler.
 */
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages.DataCap;
using NorroNix.ViewModels.Base;
using MvvmDialogs;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts;

public interface IOutOfDataDialogViewModel : IViewModel, IModalDialogViewModel, IMessageHandler<DataCapLimitMessage>
{
    ICommand OpenReferralViewCommand { get; } 
    ICommand UpgradeCommand { get; }
    ICommand CloseCommand { get; }
    int DataCapLimit { get; }
}
