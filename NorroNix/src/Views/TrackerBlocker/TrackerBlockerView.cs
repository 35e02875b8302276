/*
 * Builds the XAML-defined tracker blocker view and closes its view model's popup when the left
 * mouse button is released on the view.
 */
namespace NorroNix.Views.TrackerBlocker
{
    using System.Windows.Input;
    using NorroNix.ViewModels.TrackerBlocker;

    /// <summary>
    /// Interaction logic for TrackerBlockerView.xaml.
    /// </summary>
    public partial class TrackerBlockerView
    {
        public TrackerBlockerView()
        {
            this.InitializeComponent();
        }

        private void TrackerBlockerView_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The DataContext must be a TrackerBlockerViewModel when this handler runs.
            var viewModel = (TrackerBlockerViewModel)this.DataContext;

            // Sets the flag only while the popup is open, so releasing the button with it closed
            // does nothing.
            if (!viewModel.IsPopupOpen)
            {
                return;
            }

            viewModel.IsPopupOpen = false;
        }
    }
}
