namespace NorroNix.Views.TrackerBlocker
{
    /// <summary>
    /// Interaction logic for PremiumContentDialog.xaml.
    /// </summary>
    public partial class PremiumContentDialog
    {
        public PremiumContentDialog()
        {
            // Only loads the markup; content and actions are defined in the XAML.
            this.InitializeComponent();
        }
    }
}
