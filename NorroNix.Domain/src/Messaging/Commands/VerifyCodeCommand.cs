/*
 * Command carrying a verification code string, given at construction and still settable.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class VerifyCodeCommand : ICommand
{
    public VerifyCodeCommand(string verificationCode)
    {
        VerificationCode = verificationCode;
    }

    public string VerificationCode { get; set; }
}
