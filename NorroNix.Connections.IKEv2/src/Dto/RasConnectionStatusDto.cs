/*
 * Carries one connection's state as read by RasGetConnectStatus.
 */
using NorroNix.Connections.IKEv2.Ras.Enums;

namespace NorroNix.Connections.IKEv2.Ras.Dto;

public class RasConnectionStatusDto
{
	public RasConnectionState ConnectionState { get; init; }
}
