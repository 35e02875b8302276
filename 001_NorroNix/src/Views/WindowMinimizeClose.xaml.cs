using System.Windows;
using NorroNix.Utility;

namespace NorroNix.Views;

public partial class WindowMinimizeClose
{
    /// <summary>
    /// Builds the control from its markup; no logic of its own.
    /// </summary>
    public WindowMinimizeClose()
    {
        InitializeComponent();
    }
}
