/*
 * Lists active connections by calling RasEnumConnections until the buffer is large enough, then
 * maps each filled record to a RasConnectionDto. Any status other than success or BufferTooSmall
 * throws through the exception factory.
 */
using System.Runtime.InteropServices;
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.Extensions;
using NorroNix.Connections.IKEv2.Ras.Factories.Contracts;
using NorroNix.Connections.IKEv2.Ras.Native.Contracts;
using NorroNix.Connections.IKEv2.Ras.Services.Contracts;
using NorroNix.Connections.IKEv2.Ras.Structures;

namespace NorroNix.Connections.IKEv2.Ras.Services;

internal class RasEnumConnections : IRasEnumConnections
{
	private readonly IExceptionFactory _exceptionFactory;
	private readonly IRasApi32 _rasApi32;
	private readonly IStructFactory _structFactory;

	public RasEnumConnections(IRasApi32 rasApi32, IStructFactory structFactory, IExceptionFactory exceptionFactory)
	{
		_rasApi32 = rasApi32;
		_structFactory = structFactory;
		_exceptionFactory = exceptionFactory;
	}

	public IEnumerable<RasConnectionDto> EnumerateConnections()
	{
		// Starts with room for one connection and grows to the byte size the call asks for.
		var count = 1;
		RasStatusCode result;
		RasConn[] connections;

		do
		{
			connections = _structFactory.CreateArray<RasConn>(count, out var bufferSize);
			result = (RasStatusCode)_rasApi32.RasEnumConnections(connections, ref bufferSize, ref count);
			if (result == RasStatusCode.BufferTooSmall)
			{
				// The call reports bytes, so dividing by the record size gives the count to
				// allocate next. If it asks for three records' worth, count becomes 3 and the loop
				// retries.
				count = bufferSize / Marshal.SizeOf<RasConn>();
			}
		} while (result == RasStatusCode.BufferTooSmall);

		if (result != RasStatusCode.Success)
		{
			throw _exceptionFactory.Create(result);
		}

		// On success, count holds the number of records filled, so only those are mapped; with no
		// connections the list is empty.
		return connections.Take(count).Select(c => c.ToDto()).ToList();
	}
}
