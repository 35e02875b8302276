using System.Windows.Controls;

namespace NorroNix.Views.QuickConnectPopup;

public partial class QuickConnectLoginView : UserControl
{
    public QuickConnectLoginView()
    {
        // Loads the quick-connect login layout from XAML before use.
        InitializeComponent();
    }
}
