/*
 * Holds an IPv6 address as sixteen bytes, marshaled inline in the containing struct.
 */
using System.Runtime.InteropServices;

namespace NorroNix.Connections.IKEv2.Ras.Structures;


internal struct RasIpv6Address
{
    #region Properties

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] Address;

    #endregion
}
