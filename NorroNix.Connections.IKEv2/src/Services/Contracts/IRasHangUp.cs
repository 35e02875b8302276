namespace NorroNix.Connections.IKEv2.Ras.Services.Contracts;

public interface IRasHangUp
{
	/// <summary>
	/// With forceCloseHandle it waits until the handle is gone, as RasHangUp asks of callers.
	/// </summary>
	Task HangUpAsync(RasConnectionDto connection, bool forceCloseHandle, CancellationToken cancellationToken);
}
