/*
 * User control whose content and bindings come entirely from its XAML markup.
 */
using System.Windows.Controls;

namespace NorroNix.Views.Feedback;

public partial class ReportProblemView : UserControl
{
    public ReportProblemView()
    {
        InitializeComponent();
    }
}
