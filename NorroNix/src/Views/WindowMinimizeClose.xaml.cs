using NorroNix.ViewModels.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Views;

public partial class WindowMinimizeClose
{
    /// <summary>
    /// Builds the control from its markup over the window buttons' view model.
    /// </summary>
    public WindowMinimizeClose()
    {
        InitializeComponent();
        DataContext = App.ServiceProvider.GetRequiredService<IWindowMinimizeCloseViewModel>();
    }
}
