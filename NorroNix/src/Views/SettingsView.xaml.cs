/*
 * Code-behind whose constructor only loads the compiled XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace NorroNix.Views;

public partial class SettingsView
{
    public SettingsView()
    {
        InitializeComponent();
    }
}
