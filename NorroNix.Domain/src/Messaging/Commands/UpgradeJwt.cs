/*
 * Command whose only data is an init-only token string.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class UpgradeJwt : ICommand
{
    public string Jwt { get; init; }
}
