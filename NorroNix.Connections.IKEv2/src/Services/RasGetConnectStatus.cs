/*
 * Reads one connection's state through its handle with RasGetConnectStatus and returns only that
 * state. Any status other than success throws through the exception factory.
 */
using NorroNix.Connections.IKEv2.Ras.Dto;
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.Factories.Contracts;
using NorroNix.Connections.IKEv2.Ras.Native.Contracts;
using NorroNix.Connections.IKEv2.Ras.Services.Contracts;
using NorroNix.Connections.IKEv2.Ras.Structures;

namespace NorroNix.Connections.IKEv2.Ras.Services;

internal class RasGetConnectStatus : IRasGetConnectStatus
{
	private readonly IExceptionFactory _exceptionFactory;
	private readonly IRasApi32 _rasApi32;
	private readonly IStructFactory _structFactory;

	public RasGetConnectStatus(IRasApi32 rasApi32, IStructFactory structFactory, IExceptionFactory exceptionFactory)
	{
		_rasApi32 = rasApi32;
		_structFactory = structFactory;
		_exceptionFactory = exceptionFactory;
	}

	public RasConnectionStatusDto GetConnectionStatus(RasConnectionDto connection)
	{
		var status = _structFactory.Create<RasConnectionStatus>(out _);
		// Once a connection is fully closed, the call returns InvalidHandle, which is what
		// RasHangUp waits for. Asking for the status of a closed connection therefore throws here
		// instead of giving a state.
		var result = (RasStatusCode)_rasApi32.RasGetConnectStatus(connection.Handle, ref status);
		if (result != RasStatusCode.Success)
		{
			throw _exceptionFactory.Create(result);
		}

		return new RasConnectionStatusDto { ConnectionState = status.RasConnState };
	}
}
