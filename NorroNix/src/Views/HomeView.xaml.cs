using System.Windows.Controls;

namespace NorroNix.Views;

/// <summary>
/// The home page of the free and the premium home view models: connection, server lists, search
/// and the free data cap.
/// </summary>
public partial class HomeView : UserControl
{
    public HomeView()
    {
        InitializeComponent();
    }
}
