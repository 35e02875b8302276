/*
 * Code-behind that loads its markup and lets the Enter key run the view model's redeem command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorroNix.Controls;
using NorroNix.ViewModels;

namespace NorroNix.Views;

public partial class RedeemCodeDialog
{
    public RedeemCodeDialog()
    {
        InitializeComponent();
    }

    private void UIElement_OnKeyDown(object sender, KeyEventArgs e)
    {
        // The button's enabled state and the view model's IsRedeemEnabled flag must both allow it
        // before the command runs, so Enter cannot redeem what the button would refuse.
        if (e.Key == Key.Enter && RedeemButton.IsEnabled)
        {
            if (DataContext is RedeemCodeDialogViewModel viewModel)
            {
                if (viewModel.IsRedeemEnabled)
                {
                    viewModel.RedeemCommand.Execute(null);
                }
            }
        }
    }
}
