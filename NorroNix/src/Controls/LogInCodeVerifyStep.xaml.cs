/*
 * Code-behind for a sign-in step where a verification code is entered. The owner sets or binds the
 * email, the code, a countdown, a validity flag, a button state and back, resend and verify
 * commands, all held here as dependency properties. The control runs none of these commands; the
 * owner supplies them and does their work. Its one handler records an analytics event on focus,
 * resolving the analytics service from the application's service provider at that moment rather
 * than holding it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Services;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Controls
{
    public partial class LogInCodeVerifyStep : UserControl
    {
        /// <summary>
        /// Defaults to null, so a back action exists only once the owner sets or binds a command.
        /// </summary>
        public static readonly DependencyProperty BackCommandProperty = DependencyProperty.Register(
            "BackCommand", typeof(ICommand), typeof(LogInCodeVerifyStep), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Null by default; this class only holds the value the owner passes in and never reads it.
        /// </summary>
        public static readonly DependencyProperty EmailProperty = DependencyProperty.Register("Email",
            typeof(string), typeof(LogInCodeVerifyStep), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Like the other commands here, resend is only held and never executed by this class; the
        /// owner decides when it may run.
        /// </summary>
        public static readonly DependencyProperty ResendCodeCommandProperty = DependencyProperty.Register(
            "ResendCodeCommand", typeof(ICommand), typeof(LogInCodeVerifyStep), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Not two-way by default, unlike CountdownTimer, so a binding that should write back to
        /// the owner must set its mode.
        /// </summary>
        public static readonly DependencyProperty VerificationCodeProperty = DependencyProperty.Register(
            "VerificationCode", typeof(string), typeof(LogInCodeVerifyStep), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Null metadata leaves the default as the bool default, false.
        /// </summary>
        public static readonly DependencyProperty IsVerificationCodeValidProperty =
            DependencyProperty.Register(
                "IsVerificationCodeValid", typeof(bool), typeof(LogInCodeVerifyStep),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Kept apart from the validity flag; nothing in this class checks IsVerificationCodeValid
        /// before the command runs.
        /// </summary>
        public static readonly DependencyProperty VerifyCodeCommandProperty = DependencyProperty.Register(
            "VerifyCodeCommand", typeof(ICommand), typeof(LogInCodeVerifyStep),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Registered under the name IsButtonDisabled, the name bindings must use.
        /// </summary>
        public static readonly DependencyProperty IsButtonDisabledProperty = DependencyProperty.Register(
            "IsButtonDisabled", typeof(bool), typeof(LogInCodeVerifyStep),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Two-way by default so countdown changes made in the view reach the owner.
        /// </summary>
        public static readonly DependencyProperty CountdownTimerProperty = DependencyProperty.Register(
            "CountdownTimer", typeof(int), typeof(LogInCodeVerifyStep),
            new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

        /// <summary>
        /// InitializeComponent loads the companion markup; it must run before any named element is
        /// used.
        /// </summary>
        public LogInCodeVerifyStep() => InitializeComponent();

        public ICommand BackCommand
        {
            get => (ICommand)GetValue(BackCommandProperty);
            set => SetValue(BackCommandProperty, value);
        }

        public bool IsVerificationCodeValid
        {
            get => (bool)GetValue(IsVerificationCodeValidProperty);
            set => SetValue(IsVerificationCodeValidProperty, value);
        }

        public string Email
        {
            get => (string)GetValue(EmailProperty);
            set => SetValue(EmailProperty, value);
        }

        public ICommand ResendCodeCommand
        {
            get => (ICommand)GetValue(ResendCodeCommandProperty);
            set => SetValue(ResendCodeCommandProperty, value);
        }

        public bool IsButtonDisabled
        {
            get => (bool)GetValue(IsButtonDisabledProperty);
            set => SetValue(IsButtonDisabledProperty, value);
        }

        /// <summary>
        /// The getter unboxes to int; the int default of zero applies until a value is set or
        /// bound.
        /// </summary>
        public int CountdownTimer
        {
            get => (int)GetValue(CountdownTimerProperty);
            set => SetValue(CountdownTimerProperty, value);
        }

        public string VerificationCode
        {
            get => (string)GetValue(VerificationCodeProperty);
            set => SetValue(VerificationCodeProperty, value);
        }

        public ICommand VerifyCodeCommand
        {
            get => (ICommand)GetValue(VerifyCodeCommandProperty);
            set => SetValue(VerifyCodeCommandProperty, value);
        }

        private void CodeInput_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // The service is looked up on each focus; if none is registered, no event is recorded
            // and nothing fails.
            var analyticsService = App.ServiceProvider.GetService<IAnalyticsService>();
            // Recorded on every focus, not only the first.
            analyticsService?.RecordEvent(new AnalyticsEvent("signin_code_focus"));
        }
    }
}
