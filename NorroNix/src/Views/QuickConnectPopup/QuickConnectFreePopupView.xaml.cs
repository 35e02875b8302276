/*
 * Registers with the message bus when constructed and, on each FreeQuickConnectDataContextMessage,
 * binds the free home view model from the locator as its DataContext.
 */
using System.Windows.Controls;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Navigation;
using NorroNix.ViewModels.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Views.QuickConnectPopup;

public partial class QuickConnectFreePopupView : UserControl, IMessageHandler<FreeQuickConnectDataContextMessage>
{
    public QuickConnectFreePopupView()
    {
        InitializeComponent();
        // App.ServiceProvider must be built and hold an IMessageBus before this view is
        // constructed, or resolving it throws.
        App.ServiceProvider.GetRequiredService<IMessageBus>()
            .Subscribe<FreeQuickConnectDataContextMessage>(this);
    }

    public async Task HandleAsync(FreeQuickConnectDataContextMessage message)
    {
        // Handlers may run off the UI thread, so the assignment is marshalled through the
        // Dispatcher.
        await Dispatcher.InvokeAsync(() =>
        {
            DataContext =
                App.ServiceProvider.GetRequiredService<IViewModelLocator>().GetViewModel<IFreeHomeViewModel>();
        });
    }
}
