/*
 * Contract for the login dialog: CurrentStep holds a CurrentLoginStep beside email, verification
 * code, consent and validity fields. Commands cover logging in, signing up, using and verifying a
 * sign-in code, resending and going back, and window state is exposed for binding. It declares
 * handlers for email sent or failed, sign-in success or failure, and open-dialog messages.
 */
using System.Windows;
using System.Windows.Input;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Enums;
using NorroNix.ViewModels.Base;

namespace NorroNix.ViewModels.Contracts;

public interface ILoginDialogViewModel : IViewModel, IMessageHandler<EmailSent>, IMessageHandler<EmailSendingFailed>, IMessageHandler<SignInFailed>,
    IMessageHandler<SignInSuccess>, IMessageHandler<OpenLoginDialogMessage>
{
    int ActiveSlideNumber { get; set; }
    ICommand BackCommand { get; }
    int CountdownTimer { get; set; }
    /// <summary>
    /// Two resend commands exist, ResendCodeCommand and ResendCommand; check which one a view binds
    /// before changing either.
    /// </summary>
    ICommand ResendCodeCommand { get; }
    CurrentLoginStep CurrentStep { get; set; }
    bool IsSendButtonsDisabled { get; set; }
    string Email { get; set; }
    bool IsLogInOperation { get; set; }
    bool IsMarketingConsentGiven { get; set; }
    bool IsVerificationCodeValid { get; set; }
    ICommand OpenTermsOfServiceCommand { get; }
    ICommand LogInCommand { get; }
    ICommand OpenBrowserCommand { get; }
    ICommand ResendCommand { get; }
    ICommand SignUpCommand { get; }
    ICommand UseSignInCodeCommand { get; }
    string VerificationCode { get; set; }
    ICommand VerifyCodeCommand { get; }
    WindowState WindowState { get; set; }
}
