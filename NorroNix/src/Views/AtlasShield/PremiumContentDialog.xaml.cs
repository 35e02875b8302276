/*
 * Code-behind for a window that only loads its XAML markup.
 */
using System.Windows;

namespace NorroNix.Views.AtlasShield;

public partial class PremiumContentDialog : Window
{
    public PremiumContentDialog() {
        InitializeComponent();
    }
}
