using System.Windows.Controls;

namespace NorroNix.Views.QuickConnectPopup;

public partial class QuickConnectWindowMinimizeClose : UserControl
{
    public QuickConnectWindowMinimizeClose()
    {
        // Loads the minimize and close controls layout from XAML.
        InitializeComponent();
    }
}
