/*
 * Shows one threat entry: its name, a blocked flag, a count and a time string. All of these are
 * held in dependency properties for binding, with no logic beyond loading the XAML.
 */
using System.Windows;
using UserControl = System.Windows.Controls.UserControl;

namespace NorroNix.Controls
{
    /// <summary>
    /// Interaction logic for ShieldItem.xaml.
    /// </summary>
    public partial class ShieldItem : UserControl
    {
        public ShieldItem() => InitializeComponent();

        #region Dependency Properties

        public static readonly DependencyProperty ThreatNameProperty =
                    DependencyProperty.Register(
                        nameof(ThreatName),
                        typeof(string),
                        typeof(ShieldItem),
                        new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsBlockedProperty =
                    DependencyProperty.Register(
                        nameof(IsBlocked),
                        typeof(bool),
                        typeof(ShieldItem),
                        new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Registered under the name "Count" through nameof, so property paths in bindings use
        /// Count even though the field is named TrackerCountProperty.
        /// </summary>
        public static readonly DependencyProperty TrackerCountProperty =
                    DependencyProperty.Register(
                        nameof(ShieldItem.Count),
                        typeof(int),
                        typeof(ShieldItem),
                        new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Registered under the name "DateTime" and typed as string, so any text is accepted and
        /// none is parsed.
        /// </summary>
        public static readonly DependencyProperty DateTimeProperty =
                    DependencyProperty.Register(
                        nameof(ShieldItem.DateTime),
                        typeof(string),
                        typeof(ShieldItem),
                        new FrameworkPropertyMetadata(null));

        #endregion Dependency Properties

        public string ThreatName
        {
            get => (string)GetValue(ThreatNameProperty);
            set => SetValue(ThreatNameProperty, value);
        }

        public bool IsBlocked
        {
            get => (bool)GetValue(IsBlockedProperty);
            set => SetValue(IsBlockedProperty, value);
        }

        /// <summary>
        /// Holds a string, not a System.DateTime value. Inside this class the bare name DateTime
        /// refers to this property rather than to the System type.
        /// </summary>
        public string DateTime
        {
            get => (string)GetValue(DateTimeProperty);
            set => SetValue(DateTimeProperty, value);
        }

        /// <summary>
        /// Reads and writes through TrackerCountProperty, the field registered under this
        /// property's name.
        /// </summary>
        public int Count
        {
            get => (int)GetValue(TrackerCountProperty);
            set => SetValue(TrackerCountProperty, value);
        }
    }
}
