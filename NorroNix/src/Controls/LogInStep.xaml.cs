/*
 * Code-behind for the sign-in step where the user enters an email. The owner supplies the sign-in,
 * back, terms and discover commands and binds the email, consent, countdown and state flags as
 * dependency properties. Email, marketing consent and the countdown write back to the owner by
 * default through two-way bindings, while the commands and the other flags only carry values in.
 * Two handlers add behaviour: Enter in the email field runs the sign-in command under the same
 * conditions as the send button, and focusing that field records an analytics event through a
 * service resolved from the application's service provider.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Services;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Controls
{
    public partial class LogInStep : UserControl
    {
        /// <summary>
        /// Null until the owner sets it; like the other commands here, this class never executes
        /// it.
        /// </summary>
        public static readonly DependencyProperty OpenTermsOfServiceCommandProperty =
            DependencyProperty.Register("OpenTermsOfServiceCommand", typeof(ICommand), typeof(LogInStep),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Two-way by default, like the countdown of the verify steps, so changes made through the
        /// view reach the owner.
        /// </summary>
        public static readonly DependencyProperty CountdownTimerProperty = DependencyProperty.Register(
            "CountdownTimer", typeof(int), typeof(LogInStep),
            new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

        public static readonly DependencyProperty DiscoverTheAppCommandProperty =
            DependencyProperty.Register(
                "DiscoverTheAppCommand", typeof(ICommand), typeof(LogInStep), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Two-way by default so the typed email reaches the owner's bound value.
        /// </summary>
        public static readonly DependencyProperty EmailProperty = DependencyProperty.Register(
            "Email", typeof(string), typeof(LogInStep),
            new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

        /// <summary>
        /// Registered under the name IsButtonDisabled, which bindings must use.
        /// </summary>
        public static readonly DependencyProperty IsButtonDisabledProperty =
            DependencyProperty.Register("IsButtonDisabled", typeof(bool), typeof(LogInStep),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Defaults to false; this class only stores it and never reads it.
        /// </summary>
        public static readonly DependencyProperty IsLogInOperationProperty =
            DependencyProperty.Register(
                "IsLogInOperation", typeof(bool), typeof(LogInStep), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Two-way by default so the consent checkbox updates the owner.
        /// </summary>
        public static readonly DependencyProperty IsMarketingConsentGivenProperty = DependencyProperty.Register(
            "IsMarketingConsentGiven", typeof(bool), typeof(LogInStep),
            new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

        /// <summary>
        /// Executed with a null parameter from the key handler, so a command that needs a parameter
        /// gets none there.
        /// </summary>
        public static readonly DependencyProperty LogInCommandProperty = DependencyProperty.Register(
            "LogInCommand", typeof(ICommand), typeof(LogInStep), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty BackCommandProperty = DependencyProperty.Register("BackCommand",
            typeof(ICommand), typeof(LogInStep), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The constructor only loads the companion markup.
        /// </summary>
        public LogInStep() => InitializeComponent();

        public ICommand BackCommand
        {
            get => (ICommand)GetValue(BackCommandProperty);
            set => SetValue(BackCommandProperty, value);
        }

        public ICommand OpenTermsOfServiceCommand
        {
            get => (ICommand)GetValue(OpenTermsOfServiceCommandProperty);
            set => SetValue(OpenTermsOfServiceCommandProperty, value);
        }

        public int CountdownTimer
        {
            get => (int)GetValue(CountdownTimerProperty);
            set => SetValue(CountdownTimerProperty, value);
        }

        public ICommand DiscoverTheAppCommand
        {
            get => (ICommand)GetValue(DiscoverTheAppCommandProperty);
            set => SetValue(DiscoverTheAppCommandProperty, value);
        }

        public string Email
        {
            get => (string)GetValue(EmailProperty);
            set => SetValue(EmailProperty, value);
        }

        /// <summary>
        /// Defaults to false until the owner sets or binds it.
        /// </summary>
        public bool IsButtonDisabled
        {
            get => (bool)GetValue(IsButtonDisabledProperty);
            set => SetValue(IsButtonDisabledProperty, value);
        }

        public bool IsLogInOperation
        {
            get => (bool)GetValue(IsLogInOperationProperty);
            set => SetValue(IsLogInOperationProperty, value);
        }

        /// <summary>
        /// Getter and setter go through the dependency property, so the two-way binding also sees
        /// changes made from code.
        /// </summary>
        public bool IsMarketingConsentGiven
        {
            get => (bool)GetValue(IsMarketingConsentGivenProperty);
            set => SetValue(IsMarketingConsentGivenProperty, value);
        }

        public ICommand LogInCommand
        {
            get => (ICommand)GetValue(LogInCommandProperty);
            set => SetValue(LogInCommandProperty, value);
        }

        private void EmailInput_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs sign-in only when both the command allows it and the send button is
            // enabled, so the key obeys the same state as the button. LogInCommand must be set
            // before a key is pressed here.
            if (e.Key == Key.Enter && LogInCommand.CanExecute(null) && SendLinkButton.IsEnabled) LogInCommand.Execute(null);
        }

        private void EmailInput_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // Null when no analytics service is registered; focus then records nothing.
            var analyticsService = App.ServiceProvider.GetService<IAnalyticsService>();
            // Recorded on every focus, so one session may log several email_focus events.
            analyticsService?.RecordEvent(new AnalyticsEvent("email_focus"));
        }
    }
}
