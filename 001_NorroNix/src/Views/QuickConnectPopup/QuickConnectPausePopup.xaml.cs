using System.Windows.Controls;

namespace NorroNix.Views.QuickConnectPopup;

public partial class QuickConnectPausePopup : UserControl
{
    public QuickConnectPausePopup()
    {
        // Loads the pause popup layout from XAML before use.
        InitializeComponent();
    }
}
