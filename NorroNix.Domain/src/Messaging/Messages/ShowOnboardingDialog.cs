/*
 * Immutable message carrying one flag, set once through the constructor.
 */
namespace NorroNix.Domain.Messaging.Messages
{
    public class ShowOnboardingDialog : IMessage
    {
        /// <summary>
        /// Read-only after construction.
        /// </summary>
        public bool ShouldMinimize { get; }

        public ShowOnboardingDialog(bool shouldMinimize)
        {
            ShouldMinimize = shouldMinimize;
        }
    }
}
