/*
 * Sends a login request and reports the outcome as a Result.
 */
using System.Threading.Tasks;
using NorroNix.Authorization.Dto;
using NorroNix.Domain.Dto;

namespace NorroNix.Authorization.Services.Contracts;

internal interface ILogInApiClient
{
    Task<Result> LogInRequestAsync(LoginRequest request);
}
