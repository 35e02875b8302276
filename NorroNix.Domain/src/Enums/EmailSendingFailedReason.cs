/*
 * Static string constants rather than an enum, holding two lower-case reason phrases that contain
 * spaces.
 */
namespace NorroNix.Domain.Enums
{
    public static class EmailSendingFailedReason
    {
        public const string TimeStampUnacceptable = "timestamp unacceptable";

        public const string EmailAlreadyRegistered = "email already registered";
    }
}
