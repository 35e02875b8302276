/*
 * Hangs up a connection and, when forceCloseHandle is set, waits until the native side no longer
 * recognises the handle. A failing hang-up throws through the exception factory before any waiting
 * begins.
 */
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.Factories.Contracts;
using NorroNix.Connections.IKEv2.Ras.Native.Contracts;
using NorroNix.Connections.IKEv2.Ras.Services.Contracts;
using NorroNix.Connections.IKEv2.Ras.Structures;

namespace NorroNix.Connections.IKEv2.Ras.Services;

internal class RasHangUp : IRasHangUp
{
	private readonly IExceptionFactory _exceptionFactory;
	private readonly IRasApi32 _rasApi32;
	private readonly IStructFactory _structFactory;

	public RasHangUp(IRasApi32 rasApi32, IStructFactory structFactory, IExceptionFactory exceptionFactory)
	{
		_rasApi32 = rasApi32;
		_structFactory = structFactory;
		_exceptionFactory = exceptionFactory;
	}

	public async Task HangUpAsync(RasConnectionDto connection, bool forceCloseHandle, CancellationToken cancellationToken)
	{
		var result = (RasStatusCode)_rasApi32.RasHangUp(connection.Handle);
		if (result != RasStatusCode.Success)
		{
			throw _exceptionFactory.Create(result);
		}

		// The connection is closed only once its status can no longer be read.
		var status = _structFactory.Create<RasConnectionStatus>(out _);
		// Polls every 50 ms, and any result other than InvalidHandle keeps it waiting. A cancelled
		// token ends the wait with an OperationCanceledException from Task.Delay.
		while (forceCloseHandle && (RasStatusCode)_rasApi32.RasGetConnectStatus(connection.Handle, ref status) != RasStatusCode.InvalidHandle)
		{
			await Task.Delay(50, cancellationToken);
		}
	}
}
