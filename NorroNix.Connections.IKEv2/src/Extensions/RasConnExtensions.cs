/*
 * Turns a native RasConn record into a RasConnectionDto. Device name and type are folded into a
 * RasDevice and the raw Flags into RasConnectionOptions; Size and SubEntry are not carried over.
 */
using NorroNix.Connections.IKEv2.Ras.Dto;
using NorroNix.Connections.IKEv2.Ras.Structures;

namespace NorroNix.Connections.IKEv2.Ras.Extensions;

internal static class RasConnExtensions
{
	public static RasConnectionDto ToDto(this RasConn connection)
	{
		return new RasConnectionDto(connection.Handle, new RasDevice(connection.DeviceName, connection.DeviceType),
			connection.EntryName, connection.PhoneBook, connection.EntryId, new RasConnectionOptions(connection.Flags),
			connection.SessionId, connection.CorrelationId);
	}
}
