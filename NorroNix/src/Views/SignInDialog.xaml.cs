/*
 * WPF window whose constructor only loads the layout declared in its XAML markup.
 */
using System.Windows;

namespace NorroNix.Views
{
    public partial class SignInDialog : Window
    {
        public SignInDialog()
        {
            InitializeComponent();
        }
    }
}
