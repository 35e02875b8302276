namespace NorroNix.Views.TrackerBlocker
{
    /// <summary>
    /// Interaction logic for TrackerBlockerInfoDialog.xaml.
    /// </summary>
    public partial class TrackerBlockerInfoDialog
    {
        public TrackerBlockerInfoDialog()
        {
            // Only loads the markup; the info text and layout live in the XAML.
            this.InitializeComponent();
        }
    }
}
