// The home view models' MainButtonState is this enum.
using PowerButtonState = NorroNix.Enums.ButtonState;
using LottieSharp;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorroNix.Controls
{
    /// <summary>
    /// Interaction logic for PowerButton.xaml
    /// </summary>
    public partial class PowerButton : UserControl
    {
        public PowerButton()
        {
            InitializeComponent();

            // The animation JSON is read synchronously from the application's packed Assets
            // resource, and the reader is disposed when the constructor returns.
            using var reader = new StreamReader(Application.GetResourceStream(new Uri("pack://application:,,,/NorroNix;component/Assets/MainButton.json")).Stream);

            // GetResult blocks until the animation is loaded, so the view has its frames before
            // any ButtonState change can set frame ranges on it.
            LottieAnimationView.SetAnimationAsync(new JsonReader(reader), "pack://application:,,,/NorroNix;component/Assets/MainButton.json").GetAwaiter().GetResult();
            // Every transition handler below subscribes to PerformanceTracker.FrameRendered, so
            // tracking is switched on here, before any state change.
            LottieAnimationView.PerformanceTrackingEnabled = true;
        }

        #region Button States

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(PowerButton), new FrameworkPropertyMetadata { BindsTwoWayByDefault = false });

        /// <summary>
        /// The default is Disconnected, and ButtonStateChanged runs on each change, so the first
        /// transition a binding can cause starts from Disconnected.
        /// </summary>
        public static readonly DependencyProperty ButtonStateProperty = DependencyProperty.Register("ButtonState", typeof(PowerButtonState), typeof(PowerButton), new PropertyMetadata(PowerButtonState.Disconnected, ButtonStateChanged));

        public PowerButtonState ButtonState
        {
            get => (PowerButtonState)GetValue(ButtonStateProperty);
            set => SetValue(ButtonStateProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// A static callback has no instance, so it casts the sender and passes the old and new
        /// states to that PowerButton's handler.
        /// </summary>
        private static void ButtonStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PowerButton powerButton)
                powerButton.OnButtonStateChanged((PowerButtonState)e.OldValue, (PowerButtonState)e.NewValue);
        }

        /// <summary>
        /// The animation to play is chosen from the (old, new) pair. The conditions exclude each
        /// other, so at most one branch runs even though the chain restarts at the second if. Pairs
        /// not listed here leave the animation as it is.
        /// </summary>
        private void OnButtonStateChanged(PowerButtonState oldValue, PowerButtonState newValue)
        {
            if (oldValue == PowerButtonState.Disconnected && newValue == PowerButtonState.Spinning)
            {
                // A RepeatCount of -1 loops forever over frames 42–148, the spinner range.
                LottieAnimationView.RepeatCount = -1;
                LottieAnimationView.SetMinAndMaxFrame(42, 148);
                // Once the frame passes 70, PerformanceTrackerConnecting raises MinFrame to 70.
                // The stretch from 42 to 70 therefore plays only on the first pass.
                LottieAnimationView.PerformanceTracker.FrameRendered += PerformanceTrackerConnecting;
                LottieAnimationView.PlayAnimation();
            }

            else if (oldValue == PowerButtonState.Spinning && newValue == PowerButtonState.Connected)
                ResumeAnimationToConnected();

            else if (oldValue == PowerButtonState.Connected && newValue == PowerButtonState.Disconnected)
            {
                // Frames 190–240 are played once (RepeatCount 0) as the disconnect segment.
                LottieAnimationView.RepeatCount = 0;
                LottieAnimationView.SetMinAndMaxFrame(190, 240);
                LottieAnimationView.PlayAnimation();
            }

            if (oldValue == PowerButtonState.Connected && newValue == PowerButtonState.Spinning)
            {
                LottieAnimationView.RepeatCount = 0;
                LottieAnimationView.SetMinAndMaxFrame(190, 240);
                // When the disconnect segment stops, the handler hands over to the spinner loop.
                LottieAnimationView.PerformanceTracker.FrameRendered += PerformanceTrackerDisconnectingToSpinner;
                LottieAnimationView.PlayAnimation();
            }

            else if (oldValue == PowerButtonState.Spinning && newValue == PowerButtonState.Disconnected)
            {
                // Both frame handlers are removed so that a pending handover cannot restart the
                // spinner after the pause.
                LottieAnimationView.PauseAnimation();
                LottieAnimationView.PerformanceTracker.FrameRendered -= PerformanceTrackerConnecting;
                LottieAnimationView.PerformanceTracker.FrameRendered -= PerformanceTrackerDisconnectingToSpinner;

                // If the range still ends before 240, as it does for the 42–148 spinner or after a
                // resume to 190, the view jumps to frame 240, the last frame of the disconnect
                // segment.
                if (LottieAnimationView.MaxFrame < 240)
                {
                    LottieAnimationView.SetMinAndMaxFrame(190, 240);
                    LottieAnimationView.Frame = 240;
                }
            }

            else if (oldValue == PowerButtonState.Disconnected && newValue == PowerButtonState.Connected)
                ResumeAnimationToConnected();
        }

        private void PerformanceTrackerConnecting(object sender, PerformanceTracker.FrameRenderedEventArgs e)
        {
            // For example, the first rendered frame above 70, say 71, detaches this handler and
            // sets MinFrame to 70. Later loops then run 70–148.
            if (LottieAnimationView.Frame > 70)
            {
                LottieAnimationView.PerformanceTracker.FrameRendered -= PerformanceTrackerConnecting;
                LottieAnimationView.MinFrame = 70;
            }
        }

        private void PerformanceTrackerDisconnectingToSpinner(object sender, PerformanceTracker.FrameRenderedEventArgs e)
        {
            // IsAnimating turns false when the non-repeating 190–240 segment ends. The spinner is
            // then started exactly as in the Disconnected-to-Spinning case.
            if (!LottieAnimationView.IsAnimating)
            {
                LottieAnimationView.PerformanceTracker.FrameRendered -= PerformanceTrackerDisconnectingToSpinner;
                LottieAnimationView.RepeatCount = -1;
                LottieAnimationView.SetMinAndMaxFrame(42, 148);
                LottieAnimationView.PerformanceTracker.FrameRendered += PerformanceTrackerConnecting;
                LottieAnimationView.PlayAnimation();
            }
        }

        /// <summary>
        /// Resuming from the current frame with the max raised to 190 and no repeats lets the
        /// spinner run on into the connected pose and stop there. A disconnect segment still
        /// playing no longer hands over to the spinner.
        /// </summary>
        private void ResumeAnimationToConnected()
        {
            LottieAnimationView.PerformanceTracker.FrameRendered -= PerformanceTrackerDisconnectingToSpinner;
            LottieAnimationView.ResumeAnimation();
            LottieAnimationView.MaxFrame = 190;
            LottieAnimationView.RepeatCount = 0;
        }

        #endregion
    }
}
