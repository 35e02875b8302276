/*
 * User control whose content and bindings come entirely from its XAML markup.
 */
using System.Windows.Controls;

namespace NorroNix.Views.DataBreach;

public partial class DataBreachView : UserControl
{
    public DataBreachView()
    {
        InitializeComponent();
    }
}
