namespace NorroNix.Domain.Messaging
{
    /// <summary>
    /// Carries no history; each message reports only the current reachability state.
    /// </summary>
    public class NetworkStatusChangedMessage : IMessage
    {
        public NetworkStatusChangedMessage(bool isInternetUnreachable)
        {
            IsInternetUnreachable = isInternetUnreachable;
        }

        /// <summary>
        /// True means unreachable. The value is set once at construction.
        /// </summary>
        public bool IsInternetUnreachable { get; }
    }

}
