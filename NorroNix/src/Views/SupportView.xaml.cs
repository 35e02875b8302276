/*
 * Code-behind whose constructor only loads the compiled XAML markup.
 */
namespace NorroNix.Views;

public partial class SupportView
{
    public SupportView()
    {
        InitializeComponent();
    }
}
