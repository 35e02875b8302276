/*
 * Mirrors the Win32 RAS phone-book entry record in native order: counters, inline IPv4 and IPv6
 * addresses, fixed Unicode path and text buffers, and option flags. Each field's offset depends on
 * every earlier field, so adding, removing or reordering any field shifts the rest and the native
 * side misreads them.
 */
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.Native.Attributes;
using System.Runtime.InteropServices;


namespace NorroNix.Connections.IKEv2.Ras.Structures;


[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 4)]
internal struct RasEntry
{
    #region Properties

    [SizeOf]
    public int Size;

    public RASEO Raseo;

    public int CountryId;

    public int CountryCode;

    /// <summary>
    /// ByValTStr sizes count characters including the terminator, so this area code holds at most
    /// 10 characters, and under CharSet.Unicode each character takes two bytes inline.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
    public string AreaCode;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
    public string LocalPhoneNumber;

    public int AlternateOffset;

    /// <summary>
    /// Each RasIpAddress is four bytes inline rather than a reference, so these five addresses
    /// occupy 20 consecutive bytes.
    /// </summary>
    public RasIpAddress IpAddress;

    public RasIpAddress DnsAddress;

    public RasIpAddress DnsAddressAlternative;

    public RasIpAddress WinsAddress;

    public RasIpAddress WinsAddressAlternative;

    public int FrameSize;

    public RASNP NetProtocols;

    public RasFramingProtocol FramingProtocol;

    /// <summary>
    /// Constants.MaxPath sets the character count for this buffer and every other field declared
    /// with it, so changing it resizes them all at once.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MaxPath)]
    public string Script;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MaxPath)]
    public string AutoDialDll;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MaxPath)]
    public string AutoDialFunc;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
    public string DeviceType;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
    public string DeviceName;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
    public string X25PadType;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 201)]
    public string X25Address;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 201)]
    public string X25Facilities;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 201)]
    public string X25UserData;

    public int Channels;

    public int Reserved1;

    public int Reserved2;

    public int SubEntries;

    public RasDialMode DialMode;

    public int DialExtraPercent;

    public int DialExtraSampleSeconds;

    public int HangUpExtraPercent;

    public int HangUpExtraSampleSeconds;

    public int IdleDisconnectSeconds;

    public RasEntryType Type;

    public RasEncryptionType EncryptionType;

    public int CustomAuthKey;

    /// <summary>
    /// Guid is 16 bytes and marshals directly as a native GUID.
    /// </summary>
    public Guid Id;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MaxPath)]
    public string CustomDialDll;

    public RasVpnStrategy VpnStrategy;

    public RASEO2 Raseo2;

    public int Options3;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MaxDnsSuffix)]
    public string DnsSuffix;

    public int TcpWindowSize;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MaxPath)]
    public string PrerequisitePhoneBook;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
    public string PrerequisiteEntry;

    public int RedialCount;

    public int RedialPause;

    /// <summary>
    /// Each RasIpv6Address adds 16 inline bytes.
    /// </summary>
    public RasIpv6Address Ipv6AddressDns;

    public RasIpv6Address Ipv6AddressDnsAlt;

    public int IPv4InterfaceMetric;

    public int IPv6InterfaceMetric;

    public RasIpv6Address Ipv6Address;

    public int IPv6PrefixLength;

    public int NetworkOutageTime;

    #endregion
}
