using System.Windows;

namespace NorroNix.Views.DraneTor;

public partial class DraneTorInfo : Window
{
    public DraneTorInfo()
    {
        // Loads the info window layout from XAML before showing.
        InitializeComponent();
    }
}
