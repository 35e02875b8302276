/*
 * WPF dialog window with no logic here beyond loading the content declared in its XAML.
 */
using System.Windows;

namespace NorroNix.Views.TrackerBlocker
{
    public partial class EnableTrackerBlockerDialog : Window
    {
        public EnableTrackerBlockerDialog()
        {
            InitializeComponent();
        }
    }
}
