/*
 * Builds an IKEv2 VPN phone-book entry for a server in the chosen phone book.
 */
using NorroNix.Connections.IKEv2.Ras.Dto;
using NorroNix.Connections.IKEv2.Ras.Enums;

namespace NorroNix.Connections.IKEv2.Ras.Factories.Contracts;

public interface IVpnEntryFactory
{
	RasEntryDto CreateVpnIkev2Entry(string name, string serverIp, RasPhoneBookType phoneBookType);
}
