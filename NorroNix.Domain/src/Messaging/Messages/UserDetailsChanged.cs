/*
 * Message wrapping one UserDetailsDto, which is set at construction and still replaceable.
 */
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Messaging.Messages;

public class UserDetailsChanged : IMessage
{
    public UserDetailsChanged(UserDetailsDto userDetails)
    {
        UserDetails = userDetails;
    }

    public UserDetailsDto UserDetails { get; set; }
}
