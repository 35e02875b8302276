/*
 * Shows a set of slides with one active at a time, tracked both as the ActiveSlide index and as
 * IsActive flags on the SlideItems entries. SlidesCount grows or trims SlideItems, numbering new
 * items by position. Coercion clamps ActiveSlide into the item range, and its change callback
 * moves the IsActive flag from the old index to the new one. A DispatcherTimer, started on Loaded
 * when AutoSlideInSeconds is positive and stopped on Unloaded, advances the slide and wraps to the
 * first; clicking a button jumps to the slide in its Tag and restarts the countdown.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using PropertyChanged;
using Button = System.Windows.Controls.Button;
using Control = System.Windows.Controls.Control;

namespace NorroNix.Controls
{
    public partial class SlideControl
    {
        /// <summary>
        /// There is one timer per control; its interval is set in the Loaded handler.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        public SlideControl()
        {
            InitializeComponent();

            Loaded += SlideControl_Loaded;
            Unloaded += SlideControl_Unloaded;
        }

        /// <summary>
        /// Starts with one active item with Id 0, matching the SlidesCount default of 1 and the
        /// ActiveSlide default of 0.
        /// </summary>
        public ObservableCollection<SlideItem> SlideItems { get; } = new ObservableCollection<SlideItem>
        {
            new SlideItem {IsActive = true, Id = 0}
        };

        public static readonly DependencyProperty ActiveSlideProperty =
            DependencyProperty.Register(nameof(ActiveSlide), typeof(int), typeof(SlideControl),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    ActiveSlidePropertyChanged, ActiveSlideCoerceValueCallback),
                ValidateActiveSlideValueCallback);

        /// <summary>
        /// A value of 0 or less means no automatic advance.
        /// </summary>
        public static readonly DependencyProperty AutoSlideInSecondsProperty =
            DependencyProperty.Register(nameof(AutoSlideInSeconds), typeof(int), typeof(SlideControl),
                new FrameworkPropertyMetadata(0));

        public static readonly DependencyProperty ControlFillProperty =
            DependencyProperty.Register(nameof(ControlFill), typeof(SolidColorBrush), typeof(SlideControl),
                new FrameworkPropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty SlidesCountProperty =
            DependencyProperty.Register(nameof(SlidesCount), typeof(int), typeof(SlideControl),
                new PropertyMetadata(1, SlidesCountPropertyChanged), ValidateSlidesCountValueCallback);

        public int ActiveSlide
        {
            get => (int) GetValue(ActiveSlideProperty);
            set => SetValue(ActiveSlideProperty, value);
        }

        public int AutoSlideInSeconds
        {
            get => (int) GetValue(AutoSlideInSecondsProperty);
            set => SetValue(AutoSlideInSecondsProperty, value);
        }

        public SolidColorBrush ControlFill
        {
            get => (SolidColorBrush) GetValue(ControlFillProperty);
            set => SetValue(ControlFillProperty, value);
        }

        public int SlidesCount
        {
            get => (int) GetValue(SlidesCountProperty);
            set => SetValue(SlidesCountProperty, value);
        }

        /// <summary>
        /// Clamps the value into 0..Count-1 of SlideItems. Example with 3 items: 5 becomes 2, -1
        /// becomes 0, and 1 stays 1. Non-int values and other owners pass through unchanged.
        /// </summary>
        private static object ActiveSlideCoerceValueCallback(DependencyObject d, object basevalue)
        {
            if (!(d is SlideControl sc)) return basevalue;

            int activeSlide;
            if (basevalue is int baseIntVal)
                activeSlide = baseIntVal;
            else
                return basevalue;

            if (activeSlide >= sc.SlideItems.Count)
                return sc.SlideItems.Count - 1;

            if (activeSlide < 0) return 0;

            return basevalue;
        }

        private static void ActiveSlidePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SlideControl sc)) return;
            // Runs after coercion, so sc.ActiveSlide is already in range; the old index is cleared
            // first so that only one item stays active.
            if (e.OldValue is int oldSlide) sc.SlideItems[oldSlide].IsActive = false;
            sc.SlideItems[sc.ActiveSlide].IsActive = true;
        }

        private static void SlidesCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SlideControl sc)) return;
            sc.OnSlideCountChanged();
        }

        /// <summary>
        /// Accepts every value; range limiting is left to the coerce callback.
        /// </summary>
        private static bool ValidateActiveSlideValueCallback(object value)
        {
            return true;
        }

        private static bool ValidateSlidesCountValueCallback(object value)
        {
            return true;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            if (!(((Button) sender).Tag is SlideItem item)) return;

            ActiveSlide = item.Id;

            // Stop then Start restarts the countdown, so the next automatic advance comes a full
            // interval after the click; without auto-slide seconds it stays stopped.
            _timer.Stop();
            if (AutoSlideInSeconds > 0)
                _timer.Start();
        }

        private void OnElapsed(object sender, EventArgs e)
        {
            // Wraps around: with 3 slides, slide 2 goes back to 0.
            if (ActiveSlide + 1 == SlideItems.Count)
                ActiveSlide = 0;
            else
                ActiveSlide++;

            _timer.Start();
        }

        private void OnSlideCountChanged()
        {
            // Equal counts leave both the items and the active slide untouched.
            if (SlideItems.Count == SlidesCount)
                return;

            // The reset happens first, while the old items still exist, so the old active flag is
            // cleared and slide 0 is active before trailing items are removed; coercion here sees
            // the old count.
            ActiveSlide = 0;

            while (SlideItems.Count < SlidesCount)
                SlideItems.Add(new SlideItem {Id = SlideItems.Count});

            while (SlideItems.Count > SlidesCount)
                SlideItems.RemoveAt(SlideItems.Count - 1);
        }

        private void SlideControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree. This guard stops
            // Tick being subscribed twice, and without auto-slide seconds no timer runs.
            if (_timer.IsEnabled || AutoSlideInSeconds <= 0)
                return;

            // Example: 5 seconds gives 5000 ms. The interval is read only here, so a later change
            // to AutoSlideInSeconds takes effect only when Loaded runs again with the timer
            // stopped.
            _timer.Interval = TimeSpan.FromMilliseconds(AutoSlideInSeconds * 1000);
            _timer.Tick += OnElapsed;
            _timer.Start();
        }

        /// <summary>
        /// Leaving the visual tree stops the timer; Loaded starts it again.
        /// </summary>
        private void SlideControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing pairs with the subscription in Loaded, so the next Loaded adds exactly
            // one handler.
            _timer.Stop();
            _timer.Tick -= OnElapsed;
        }

        [AddINotifyPropertyChangedInterface]
        public class SlideItem : INotifyPropertyChanged
        {
            private bool _isActive;

            public event PropertyChangedEventHandler PropertyChanged;

            public int Id { get; set; }

            public bool IsActive
            {
                get => _isActive;
                set
                {
                    // Skips the event when the value does not change.
                    if (_isActive == value) return;
                    _isActive = value;
                    OnPropertyChanged1();
                }
            }

            protected virtual void OnPropertyChanged1([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
