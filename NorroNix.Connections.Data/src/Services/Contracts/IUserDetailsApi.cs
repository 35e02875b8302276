/*
 * Returns the account data with a Result telling whether the fetch succeeded.
 */
using NorroNix.Domain.Dto;
using NorroNix.Connections.Data.Dto;

namespace NorroNix.Connections.Data.Services.Contracts;

internal interface IUserDetailsApi
{
    Task<(Result result, UserResponse? userDetails)> GetUserDetailsAsync(CancellationToken token);
}
