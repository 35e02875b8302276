/*
 * Describes a failed connection as an IMessage. Each constructor overload chains to the
 * reason-only one, so Reason is always set. The overloads optionally add message text and an error
 * code. ProtocolName and ServerName have init accessors, so they can only be given in an object
 * initializer.
 */
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class CantConnectVpn : IMessage
    {
        public CantConnectVpn(CantConnectReason reason)
        {
            Reason = reason;
        }

        public CantConnectVpn(CantConnectReason reason, string message, int errorCode) : this(reason)
        {
            Message = message;
            ErrorCode = errorCode;
        }

        public CantConnectVpn(CantConnectReason reason, string message) : this(reason)
        {
            Message = message;
        }

        /// <summary>
        /// Stays 0 unless the three-argument constructor supplied a code.
        /// </summary>
        public int ErrorCode { get; }

        public string Message { get; }

        public string ProtocolName { get; init; }

        public CantConnectReason Reason { get; }

        public string ServerName { get; init; }
    }
}
