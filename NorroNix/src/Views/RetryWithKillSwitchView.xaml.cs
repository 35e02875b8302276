/*
 * WPF user control with no code beyond loading the content declared in its XAML.
 */
using System.Windows.Controls;

namespace NorroNix.Views
{
    public partial class RetryWithKillSwitchView : UserControl
    {
        public RetryWithKillSwitchView()
        {
            InitializeComponent();
        }
    }
}
