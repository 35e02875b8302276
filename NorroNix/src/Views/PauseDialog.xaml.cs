/*
 * Code-behind whose constructor only loads the compiled XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorroNix.Views;

public partial class PauseDialog
{
    public PauseDialog()
    {
        InitializeComponent();
    }
}
