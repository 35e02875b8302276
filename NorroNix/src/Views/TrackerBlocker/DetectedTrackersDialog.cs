namespace NorroNix.Views.TrackerBlocker
{
    /// <summary>
    /// Interaction logic for DetectedTrackersDialog.xaml.
    /// </summary>
    public partial class DetectedTrackersDialog
    {
        public DetectedTrackersDialog()
        {
            // Only loads the markup; the tracker list comes from bindings in the XAML.
            this.InitializeComponent();
        }
    }
}
