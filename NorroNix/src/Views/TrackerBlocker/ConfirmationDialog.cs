namespace NorroNix.Views.TrackerBlocker
{
    /// <summary>
    /// Interaction logic for ConfirmationDialog.xaml.
    /// </summary>
    public partial class ConfirmationDialog
    {
        public ConfirmationDialog()
        {
            // Only loads the markup; behaviour comes from the XAML and its bindings.
            this.InitializeComponent();
        }
    }
}
