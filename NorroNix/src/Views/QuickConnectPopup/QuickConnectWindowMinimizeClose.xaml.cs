/*
 * Loads the control's XAML, then binds it to an IQuickConnectWindowMinimizeCloseViewModel from
 * App.ServiceProvider; construction throws if it is unregistered.
 */
using System.Windows.Controls;
using NorroNix.ViewModels.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Views.QuickConnectPopup;

public partial class QuickConnectWindowMinimizeClose : UserControl
{
    public QuickConnectWindowMinimizeClose()
    {
        InitializeComponent();
        DataContext = App.ServiceProvider.GetRequiredService<IQuickConnectWindowMinimizeCloseViewModel>();
    }
}
