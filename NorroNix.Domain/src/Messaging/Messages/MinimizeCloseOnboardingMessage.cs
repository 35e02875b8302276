namespace NorroNix.Domain.Messaging.Messages
{
    /// <summary>
    /// Default false means close unless the sender sets the property.
    /// </summary>
    public class MinimizeCloseOnboardingMessage : IMessage
    {
        /// <summary>
        /// True to minimize, False to close
        /// </summary>
        public bool ShouldMinimize { get; set; }
    }
}
