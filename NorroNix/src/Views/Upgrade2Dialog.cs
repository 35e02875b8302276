namespace NorroNix.Views
{
    /// <summary>
    /// Interaction logic for Upgrade2Dialog.xaml.
    /// </summary>
    public partial class Upgrade2Dialog
    {
        /// <summary>
        /// Logic lives in the XAML and bindings; this constructor only loads the markup.
        /// </summary>
        public Upgrade2Dialog()
        {
            this.InitializeComponent();
        }
    }
}
