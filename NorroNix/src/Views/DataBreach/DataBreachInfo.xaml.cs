/*
 * Window whose content and behaviour come entirely from its XAML markup.
 */
using System.Windows;

namespace NorroNix.Views.DataBreach;

public partial class DataBreachInfo : Window
{
    public DataBreachInfo()
    {
        InitializeComponent();
    }
}
