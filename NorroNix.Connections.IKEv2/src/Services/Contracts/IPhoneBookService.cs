/*
 * Reads and writes VPN entries in a phone book and gives each phone book's path.
 */
using NorroNix.Connections.IKEv2.Ras.Dto;
using NorroNix.Connections.IKEv2.Ras.Enums;

namespace NorroNix.Connections.IKEv2.Ras.Services.Contracts;

public interface IPhoneBookService
{
	void CreateOrUpdateEntry(RasEntryDto entry);

	IEnumerable<RasEntryDto> GetEntries(RasPhoneBookType phoneBookType);

	string GetPhoneBookPath(RasPhoneBookType phoneBookType);
}
