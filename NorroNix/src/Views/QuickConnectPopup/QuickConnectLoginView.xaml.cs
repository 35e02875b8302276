/*
 * Loads the control's XAML, then binds it to an ITrayLoginViewModel from App.ServiceProvider,
 * which must be built before construction.
 */
using System.Windows.Controls;
using NorroNix.ViewModels.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Views.QuickConnectPopup;

public partial class QuickConnectLoginView : UserControl
{
    public QuickConnectLoginView()
    {
        InitializeComponent();
        DataContext = App.ServiceProvider.GetRequiredService<ITrayLoginViewModel>();
    }
}
