/*
 * Premium counterpart of the free popup: subscribes to the bus when constructed, and each
 * PremiumQuickConnectDataContextMessage sets its DataContext to the premium home view model from
 * the locator.
 */
using System.Windows.Controls;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Navigation;
using NorroNix.ViewModels.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Views.QuickConnectPopup;

/// <summary>
/// Interaction logic for QuickConnectPremiumPopUpView.xaml
/// </summary>
public partial class QuickConnectPremiumPopUpView : UserControl, IMessageHandler<PremiumQuickConnectDataContextMessage>
{
    public QuickConnectPremiumPopUpView()
    {
        InitializeComponent();
        // Resolution throws if the service provider lacks an IMessageBus.
        App.ServiceProvider.GetRequiredService<IMessageBus>()
            .Subscribe<PremiumQuickConnectDataContextMessage>(this);
    }

    public async Task HandleAsync(PremiumQuickConnectDataContextMessage message)
    {
        // Awaiting completes only after the UI thread has run the assignment.
        await Dispatcher.InvokeAsync(
            () =>
            {
                var viewModel = App.ServiceProvider.GetRequiredService<IViewModelLocator>()
                    .GetViewModel<IPremiumHomeViewModel>();
                // Returning the value selects the Func overload of InvokeAsync; the result is
                // discarded.
                return DataContext = viewModel;
            });
    }
}
