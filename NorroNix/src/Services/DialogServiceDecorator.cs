/*
 * Publishes a ShowingDialog message, opens a modal dialog for the view model resolved through the
 * locator, then publishes ClosingDialog once the dialog returns.
 */
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Navigation;
using NorroNix.ViewModels.Base;
using MvvmDialogs;
using System.ComponentModel;

namespace NorroNix.Services;

public class DialogServiceDecorator : IDialogServiceDecorator
{
    private readonly IDialogService _dialogService;
    private readonly IViewModelLocator _viewModelLocator;
    private readonly IMessageBus _messageBus;

    public DialogServiceDecorator(IDialogService dialogService, IViewModelLocator viewModelLocator, IMessageBus messageBus)
    {
        _dialogService = dialogService;
        _viewModelLocator = viewModelLocator;
        _messageBus = messageBus;
    }

    public bool? ShowDialog<T>(INotifyPropertyChanged owner) where T : IViewModel
    {
        _messageBus.PublishAsync(new ShowingDialog());
        // The resolved view model is cast to IModalDialogViewModel, so T must resolve to a type
        // implementing it or the cast throws before any dialog appears.
        var dialogResult = _dialogService.ShowDialog(owner, (IModalDialogViewModel)_viewModelLocator.GetViewModel<T>());
        _messageBus.PublishAsync(new ClosingDialog());
        return dialogResult;
    }
}
