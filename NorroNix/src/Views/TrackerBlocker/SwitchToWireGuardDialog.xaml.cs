/*
 * WPF dialog window whose constructor only loads the layout declared in its XAML markup.
 */
using System.Windows;

namespace NorroNix.Views.TrackerBlocker
{
    public partial class SwitchToWireGuardDialog : Window
    {
        public SwitchToWireGuardDialog()
        {
            InitializeComponent();
        }
    }
}
