using NorroNix.Connections.IKEv2.Ras.Dto;
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.Factories.Contracts;
using NorroNix.Connections.IKEv2.Ras.Services.Contracts;

namespace NorroNix.Connections.IKEv2.Ras.Factories;

/// <summary>
/// An IKEv2-only VPN entry to the server IP, signing in with EAP-MSCHAPv2 and sending all traffic
/// through the tunnel.
/// </summary>
internal class VpnEntryFactory : IVpnEntryFactory
{
	/// <summary>
	/// EAP type 26, EAP-MSCHAPv2.
	/// </summary>
	private const int EapMsChapV2 = 26;

	private readonly IPhoneBookService _phoneBookService;

	public VpnEntryFactory(IPhoneBookService phoneBookService)
	{
		_phoneBookService = phoneBookService;
	}

	public RasEntryDto CreateVpnIkev2Entry(string name, string serverIp, RasPhoneBookType phoneBookType)
	{
		return new RasEntryDto
		{
			EntryName = name,
			PhoneBookPath = _phoneBookService.GetPhoneBookPath(phoneBookType),
			PhoneNumber = serverIp,
			Type = RasEntryType.Vpn,
			VpnStrategy = RasVpnStrategy.Ikev2Only,
			DeviceType = "vpn",
			FramingProtocol = RasFramingProtocol.Ppp,
			NetProtocols = RASNP.Ip | RASNP.Ipv6,
			EncryptionType = RasEncryptionType.RequireMax,
			Raseo = RASEO.RemoteDefaultGateway | RASEO.RequireDataEncryption | RASEO.RequireEAP | RASEO.RequireMsCHAP2,
			CustomAuthKey = EapMsChapV2
		};
	}
}
