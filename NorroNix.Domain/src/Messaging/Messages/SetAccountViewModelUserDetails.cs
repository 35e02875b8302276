/*
 * Immutable message wrapping one UserDetailsDto, which is fixed at construction and passed along
 * as given.
 */
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Messaging.Messages;

public class SetAccountViewModelUserDetails : IMessage
{
    public SetAccountViewModelUserDetails(UserDetailsDto userDetails)
    {
        UserDetails = userDetails;
    }

    public UserDetailsDto UserDetails { get; }
}
