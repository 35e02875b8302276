/*
 * Code-behind that loads its markup and, on any selection change, refreshes the Languages and
 * AppAppearance ObjectDataProvider resources so bindings to them re-query their data.
 */
using System.Windows.Controls;
using NorroNix.ViewModels;

namespace NorroNix.Views.Settings;

public partial class AppSettings
{
    public AppSettings()
    {
        InitializeComponent();
    }

    private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        (FindResource("Languages") as System.Windows.Data.ObjectDataProvider)?.Refresh();
        (FindResource("AppAppearance") as System.Windows.Data.ObjectDataProvider)?.Refresh();
    }
}
