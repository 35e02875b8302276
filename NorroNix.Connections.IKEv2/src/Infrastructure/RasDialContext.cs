using System.Net;
using NorroNix.Connections.IKEv2.Ras.EventArgs;

namespace NorroNix.Connections.IKEv2.Ras.Infrastructure;

/// <summary>
/// What one dial needs: the entry, the credentials, the token that cancels it and the state callback.
/// </summary>
internal class RasDialContext
{
	public CancellationToken CancellationToken { get; init; }
	public NetworkCredential Credentials { get; init; }
	public string EntryName { get; init; }
	public Action<StateChangedEventArgs> OnStateChangedCallback { get; init; }
	public RasDialerOptions Options { get; init; }
	public string PhoneBookPath { get; init; }
}
