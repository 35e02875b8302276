/*
 * A text box with watermark text and a clear button, exposed through dependency properties for
 * binding. InputText and WaterMarkText bind two-way by default. Clicking the button sets InputText
 * to null, which a two-way binding passes back to its source, and returns keyboard focus to the
 * Input element so typing can resume.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UserControl = System.Windows.Controls.UserControl;

namespace NorroNix.Controls
{
    /// <summary>
    /// Interaction logic for SearchBox.xaml.
    /// </summary>
    public partial class SearchBox : UserControl
    {
        public SearchBox() => InitializeComponent();

        public Brush CaretBrush
        {
            get => (Brush)GetValue(CaretBrushProperty);
            set => SetValue(CaretBrushProperty, value);
        }

        public Brush WaterMarkTextColor
        {
            get => (Brush)GetValue(WaterMarkTextColorProperty);
            set => SetValue(WaterMarkTextColorProperty, value);
        }

        public string InputText
        {
            get => (string)GetValue(InputTextProperty);
            set => SetValue(InputTextProperty, value);
        }

        public string WaterMarkText
        {
            get => (string)GetValue(WaterMarkTextProperty);
            set => SetValue(WaterMarkTextProperty, value);
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Null rather than an empty string is written, so a bound source receives null when
            // the box is cleared.
            InputText = null;
            Input.Focus();
        }

        /// <summary>
        /// The default is null, so an unbound box starts with no text.
        /// </summary>
        public static readonly DependencyProperty InputTextProperty =
                    DependencyProperty.Register(
                        nameof(InputText),
                        typeof(string),
                        typeof(SearchBox),
                        new FrameworkPropertyMetadata(null) { BindsTwoWayByDefault = true });

        public static readonly DependencyProperty CaretBrushProperty =
                    DependencyProperty.Register(
                        nameof(CaretBrush),
                        typeof(Brush),
                        typeof(SearchBox));

        /// <summary>
        /// The default black brush is a single instance held in the metadata and shared by every
        /// SearchBox that does not set its own color.
        /// </summary>
        public static readonly DependencyProperty WaterMarkTextColorProperty =
                    DependencyProperty.Register(
                        nameof(WaterMarkTextColor),
                        typeof(Brush),
                        typeof(SearchBox),
                        new PropertyMetadata(new SolidColorBrush(Colors.Black)));

        public static readonly DependencyProperty WaterMarkTextProperty =
                    DependencyProperty.Register(
                        nameof(WaterMarkText),
                        typeof(string),
                        typeof(SearchBox),
                        new FrameworkPropertyMetadata(null) { BindsTwoWayByDefault = true });

        private static readonly Regex NumericRegex = new(@"^[0-9]+$");
    }
}
