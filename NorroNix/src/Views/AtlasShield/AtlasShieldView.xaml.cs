using System.Windows.Controls;

namespace NorroNix.Views.AtlasShield;

/// <summary>
///     Interaction logic for AtlasShieldView.xaml
/// </summary>
public partial class AtlasShieldView : UserControl {
    /// <summary>
    /// Loads the XAML-defined content; nothing else runs in this view's code-behind.
    /// </summary>
    public AtlasShieldView() {
        InitializeComponent();
    }
}
