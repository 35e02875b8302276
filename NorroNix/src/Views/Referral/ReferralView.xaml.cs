/*
 * User control whose content and bindings come entirely from its XAML markup.
 */
using System.Windows.Controls;

namespace NorroNix.Views.Referral;

public partial class ReferralView : UserControl
{
    public ReferralView()
    {
        InitializeComponent();
    }
}
