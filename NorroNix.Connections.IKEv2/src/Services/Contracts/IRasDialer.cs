using System.Net;
using NorroNix.Connections.IKEv2.Ras.Dto;
using NorroNix.Connections.IKEv2.Ras.EventArgs;
using NorroNix.Connections.IKEv2.Ras.Infrastructure;

namespace NorroNix.Connections.IKEv2.Ras.Services.Contracts;

public interface IRasDialer : IDisposable
{
	event EventHandler<StateChangedEventArgs> StateChanged;

	bool IsBusy { get; }

	RasDialerOptions Options { get; }

	/// <summary>
	/// Completes once the entry is connected; a failed or cancelled dial throws.
	/// </summary>
	Task<RasConnectionDto> ConnectAsync(RasEntryDto rasEntry, NetworkCredential credential, CancellationToken cancellationToken);
}
