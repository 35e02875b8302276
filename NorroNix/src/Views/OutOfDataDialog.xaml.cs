/*
 * Code-behind whose constructor only loads the compiled XAML markup.
 */
using System.Windows;

namespace NorroNix.Views;

public partial class OutOfDataDialog
{
    public OutOfDataDialog()
    {
        InitializeComponent();
    }
}
