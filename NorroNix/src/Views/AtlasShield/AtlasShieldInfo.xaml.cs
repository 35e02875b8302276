/*
 * Window whose content and behaviour come entirely from its XAML markup.
 */
using System.Windows;

namespace NorroNix.Views.AtlasShield;

public partial class AtlasShieldInfo : Window
{
    public AtlasShieldInfo()
    {
        InitializeComponent();
    }
}
