/*
 * Defines the onboarding dialog view model. It handles messages for email sending, sign-in
 * results, minimize/close, maximize and showing the dialog. It also exposes the slide and
 * login-step state, the email and verification-code inputs with their validity and button flags, a
 * countdown value, the window state, and commands for going back, resending, logging in and
 * verifying.
 */
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Enums;
using GalaSoft.MvvmLight;
using NorroNix.ViewModels.Base;
using MvvmDialogs;
using System.Windows;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts
{
    /// <summary>
    /// Each IMessageHandler&lt;T&gt; listed here obliges an implementation to handle that message
    /// type.
    /// </summary>
    public interface IOnboardingDialogViewModel : IViewModel, IModalDialogViewModel,
        IMessageHandler<EmailSent>,
        IMessageHandler<EmailSendingFailed>,
        IMessageHandler<SignInSuccess>,
        IMessageHandler<SignInFailed>,
        IMessageHandler<MinimizeCloseOnboardingMessage>,
        IMessageHandler<MaximizeMessage>,
        IMessageHandler<ShowOnboardingDialog>
    {
        public int ActiveSlideNumber { get; set; }
        public ICommand BackCommand { get; }
        public int CountdownTimer { get; set; }
        public ICommand BackToVerifyCommand { get; }
        public ICommand ChangeActionCommand { get; }
        public CurrentLoginStep CurrentStep { get; set; }

        public bool IsSendButtonsDisabled { get; set; }

        public string Email { get; set; }

        public bool IsLogInOperation { get; set; }

        public bool IsMarketingConsentGiven { get; set; }

        public bool IsVerificationCodeValid { get; set; }

        public ICommand LogInCommand { get; }

        public ICommand ResendCommand { get; }

        public ICommand UseSignInCodeCommand { get; }

        public string VerificationCode { get; set; }

        public ICommand VerifyCodeCommand { get; }

        public WindowState WindowState { get; set; }
    }
}
