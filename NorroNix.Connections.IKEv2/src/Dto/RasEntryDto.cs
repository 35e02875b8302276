/*
 * Holds a phone-book entry's settings in managed form. Addresses are IPAddress values, options and
 * protocols are project enums, and plain strings name the entry, its phone book and its device.
 * IVpnEntryFactory produces these objects, and IPhoneBookService reads and writes them.
 */
using System.Net;
using NorroNix.Connections.IKEv2.Ras.Enums;

namespace NorroNix.Connections.IKEv2.Ras.Dto;

/// <summary>
/// A phone-book entry; members named as in RasEntry are mapped to and from it by name.
/// </summary>
public class RasEntryDto
{
	public string EntryName { get; set; }
	public string PhoneBookPath { get; set; }
	public string PhoneNumber { get; set; }
	public IPAddress IpAddress { get; set; }
	public IPAddress DnsAddress { get; set; }
	public IPAddress DnsAddressAlternative { get; set; }
	public IPAddress WinsAddress { get; set; }
	public IPAddress WinsAddressAlternative { get; set; }
	public IPAddress Ipv6AddressDns { get; set; }
	public IPAddress Ipv6AddressDnsAlt { get; set; }
	public IPAddress Ipv6Address { get; set; }
	public RASEO Raseo { get; set; }
	public RasEntryType Type { get; set; }
	public RasVpnStrategy VpnStrategy { get; set; }
	public string DeviceType { get; set; }
	public RasFramingProtocol FramingProtocol { get; set; }
	public RASNP NetProtocols { get; set; }
	public RasEncryptionType EncryptionType { get; set; }
	public int CustomAuthKey { get; set; }
}
