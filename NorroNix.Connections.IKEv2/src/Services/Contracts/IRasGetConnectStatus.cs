/*
 * Reads the current state of a given connection.
 */
using NorroNix.Connections.IKEv2.Ras.Dto;

namespace NorroNix.Connections.IKEv2.Ras.Services.Contracts;

public interface IRasGetConnectStatus
{
	RasConnectionStatusDto GetConnectionStatus(RasConnectionDto connection);
}
