/*
 * Holds an IPv4 address as four bytes, marshaled inline in the containing struct.
 */
using System.Runtime.InteropServices;

namespace NorroNix.Connections.IKEv2.Ras.Structures;


internal struct RasIpAddress
{
    #region Properties

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
    public byte[] Address;

    #endregion
}
