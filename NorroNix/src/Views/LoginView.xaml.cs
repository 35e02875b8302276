using System.Windows.Controls;

namespace NorroNix.Views;

/// <summary>
/// The sign-in overlay of the main window: the step controls of LoginDialogViewModel.CurrentStep.
/// </summary>
public partial class LoginView : UserControl
{
    public LoginView()
    {
        InitializeComponent();
    }
}
