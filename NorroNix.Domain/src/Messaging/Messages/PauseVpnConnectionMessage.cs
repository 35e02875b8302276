/*
 * Carries an integer count of seconds as an IMessage; the constructor stores any value, zero or
 * negative included, unchanged.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class PauseVpnConnectionMessage : IMessage
    {
        public PauseVpnConnectionMessage(int pauseSeconds)
        {
            PauseSeconds = pauseSeconds;
        }
        
        public int PauseSeconds { get; }
    }
}
