/*
 * Loads the control's XAML, then binds it to an IQuickConnectPauseToggleViewModel from
 * App.ServiceProvider, which must be built before construction.
 */
using System.Windows.Controls;
using NorroNix.ViewModels.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Views.QuickConnectPopup;

public partial class QuickConnectPausePopup : UserControl
{
    public QuickConnectPausePopup()
    {
        InitializeComponent();
        DataContext = App.ServiceProvider.GetRequiredService<IQuickConnectPauseToggleViewModel>();
    }
}
