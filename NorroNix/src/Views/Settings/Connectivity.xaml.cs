using System.Windows.Controls;

namespace NorroNix.Views.Settings;

/// <summary>
/// Interaction logic for Connectivity.xaml
/// </summary>
public partial class Connectivity : UserControl
{

    public Connectivity()
    {
        // Loads the XAML layout; named controls are null before this runs.
        InitializeComponent();
    }
    
    /**
     *  In case user changes combo box but does not complete changing -> deselects text, and looses its server group
     *  - That's why we need to complete change on `drop down closed`
     */
    private void ComboBox_OnDropDownClosed(object sender, System.EventArgs e)
    {
        // PART_EditableTextBox is the text box the editable ComboBox template must provide; the
        // cast throws if the template lacks it or holds another type.
        var editableTextBox =
            (TextBox)QuickConnectServersComboBox.Template.FindName("PART_EditableTextBox", QuickConnectServersComboBox);
        // A zero-length selection at the end keeps the typed server name instead of leaving it
        // highlighted.
        editableTextBox.Select(editableTextBox.Text.Length, 0);
    }

    /// <summary>
    /// Same as the quick-connect handler, for the auto-connect combo box.
    /// </summary>
    private void AutoConnectComboBox_OnDropDownClosed(object sender, System.EventArgs e)
    {
        var editableTextBox =
            (TextBox)AutoConnectServersComboBox.Template.FindName("PART_EditableTextBox", AutoConnectServersComboBox);
        editableTextBox.Select(editableTextBox.Text.Length, 0);
    }

    /// <summary>
    /// Re-queries the ApiResolutionEnum provider so bound lists rebuild after the selection
    /// changes.
    /// </summary>
    private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        (FindResource("ApiResolutionEnum") as System.Windows.Data.ObjectDataProvider)?.Refresh();
    }

    /// <summary>
    /// A new server group must refresh the server list, or it shows the old group's servers.
    /// </summary>
    private void QuickConnectServerGroupComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        RefreshComboBoxItems();
    }

    private void AutoConnectServerGroupComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        RefreshComboBoxItems();
    }

    /// <summary>
    /// Both group pickers share the CustomConnectionServerGroup provider, so one refresh serves
    /// both.
    /// </summary>
    private void RefreshComboBoxItems()
    {
        (FindResource("CustomConnectionServerGroup") as System.Windows.Data.ObjectDataProvider)?.Refresh();
    }
}
