/*
 * Code-behind for a verification step that only holds values for its owner: a countdown, the
 * email, a button state, and back, verify-code and verify commands, all as dependency properties.
 * It has no handlers or logic of its own. The countdown and the email are two-way by default, so
 * changes made through the view reach the owner; the other properties carry values in only.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorroNix.Controls
{
    public partial class LogInVerifyStep : UserControl
    {
        /// <summary>
        /// Two-way by default so countdown changes reach the owner.
        /// </summary>
        public static readonly DependencyProperty CountdownTimerProperty = DependencyProperty.Register(
            "CountdownTimer", typeof(int), typeof(LogInVerifyStep),
            new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

        /// <summary>
        /// Two-way by default here, unlike the Email property of the code step, so an edit bound to
        /// it writes back to the owner.
        /// </summary>
        public static readonly DependencyProperty EmailProperty = DependencyProperty.Register(
            "Email",
            typeof(string), typeof(LogInVerifyStep), new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

        public static readonly DependencyProperty BackCommandProperty = DependencyProperty.Register("BackCommand",
            typeof(ICommand), typeof(LogInVerifyStep), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Registered under the name IsButtonDisabled, which bindings must use.
        /// </summary>
        public static readonly DependencyProperty IsButtonDisabledProperty =
            DependencyProperty.Register("IsButtonDisabled", typeof(bool), typeof(LogInVerifyStep),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Holds a separate command from VerifyCommand; the owner supplies both.
        /// </summary>
        public static readonly DependencyProperty VerifyCodeCommandProperty =
            DependencyProperty.Register(
                "VerifyCodeCommand", typeof(ICommand), typeof(LogInVerifyStep), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Null until the owner sets it; this class never executes it or checks CanExecute.
        /// </summary>
        public static readonly DependencyProperty VerifyCommandProperty = DependencyProperty.Register(
            "VerifyCommand", typeof(ICommand), typeof(LogInVerifyStep), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// InitializeComponent loads the companion markup and is the only work the constructor
        /// does.
        /// </summary>
        public LogInVerifyStep() => InitializeComponent();

        /// <summary>
        /// Unboxes to int; zero is the default until the owner writes a value.
        /// </summary>
        public int CountdownTimer
        {
            get => (int)GetValue(CountdownTimerProperty);
            set => SetValue(CountdownTimerProperty, value);
        }

        public string Email
        {
            get => (string)GetValue(EmailProperty);
            set => SetValue(EmailProperty, value);
        }

        public ICommand BackCommand
        {
            get => (ICommand)GetValue(BackCommandProperty);
            set => SetValue(BackCommandProperty, value);
        }

        /// <summary>
        /// Reads false until the owner sets or binds a value.
        /// </summary>
        public bool IsButtonDisabled
        {
            get => (bool)GetValue(IsButtonDisabledProperty);
            set => SetValue(IsButtonDisabledProperty, value);
        }

        public ICommand VerifyCodeCommand
        {
            get => (ICommand)GetValue(VerifyCodeCommandProperty);
            set => SetValue(VerifyCodeCommandProperty, value);
        }

        public ICommand VerifyCommand
        {
            get => (ICommand)GetValue(VerifyCommandProperty);
            set => SetValue(VerifyCommandProperty, value);
        }
    }
}
