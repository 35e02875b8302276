/*
 * WPF user control whose constructor only loads the layout declared in its XAML markup.
 */
using System.Windows.Controls;

namespace NorroNix.Views
{
    public partial class RetryView : UserControl
    {
        public RetryView()
        {
            InitializeComponent();
        }
    }
}
