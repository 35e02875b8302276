/*
 * Stores a tunnel endpoint as a type tag plus a 16-byte inline buffer wide enough for an IPv6
 * address, and Type tells how to read the bytes.
 */
using NorroNix.Connections.IKEv2.Ras.Enums;
using System.Runtime.InteropServices;


namespace NorroNix.Connections.IKEv2.Ras.Structures;


[StructLayout(LayoutKind.Sequential)]
internal struct RasTunnelEndpoint
{
    #region Properties

    public RasTunnelEndpointType Type;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] Address;

    #endregion
}
