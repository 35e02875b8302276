/*
 * User control whose content and bindings come entirely from its XAML markup.
 */
using System.Windows.Controls;

namespace NorroNix.Views.Settings;

public partial class Protocols : UserControl
{
    public Protocols()
    {
        InitializeComponent();
    }
}
