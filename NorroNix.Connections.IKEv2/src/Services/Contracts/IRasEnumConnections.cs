/*
 * Lists the RAS connections active at the moment of the call, as DTOs.
 */
namespace NorroNix.Connections.IKEv2.Ras.Services.Contracts;

public interface IRasEnumConnections
{
	IEnumerable<RasConnectionDto> EnumerateConnections();
}
