/*
 * Dials one connection asynchronously and reports whether a dial is in progress.
 */
using NorroNix.Connections.IKEv2.Ras.Infrastructure;

namespace NorroNix.Connections.IKEv2.Ras.Services.Contracts;

internal interface IRasDial : IDisposable
{
	bool IsBusy { get; }

	Task<RasConnectionDto> DialAsync(RasDialContext context);
}
