/*
 * Command holding a cancellation token and optionally a Server. The token-only constructor leaves
 * Server at its default value.
 */
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Messaging.Commands;

public class ConnectVpn : ICommand
{
    public ConnectVpn(Server server, CancellationToken token)
    {
        Server = server;
        CancellationToken = token;
    }

    public ConnectVpn(CancellationToken token)
    {
        CancellationToken = token;
    }

    public Server Server { get; }

    public CancellationToken CancellationToken { get; }
}
