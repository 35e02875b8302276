/*
 * Login step user control that exposes only a SignUpCommand dependency property, letting the host
 * supply the sign-up action as an ICommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorroNix.Controls
{
    public partial class LoginInitialStep : UserControl
    {
        /// <summary>
        /// Defaults to null until the host sets or binds a command.
        /// </summary>
        public static readonly DependencyProperty SignUpCommandProperty = DependencyProperty.Register(
            "SignUpCommand", typeof(ICommand), typeof(LoginInitialStep), new FrameworkPropertyMetadata(null));

        public LoginInitialStep() => InitializeComponent();

        public ICommand SignUpCommand
        {
            get => (ICommand)GetValue(SignUpCommandProperty);
            set => SetValue(SignUpCommandProperty, value);
        }
    }
}
