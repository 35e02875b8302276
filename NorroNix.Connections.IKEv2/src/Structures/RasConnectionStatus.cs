/*
 * Mirrors the Win32 RAS connection-status record field by field. Declaration order fixes every
 * native offset, so reordering fields corrupts what the native side reads.
 */
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.Native.Attributes;
using System.Runtime.InteropServices;


namespace NorroNix.Connections.IKEv2.Ras.Structures;



[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 4)]
internal struct RasConnectionStatus
{
    #region Properties

    [SizeOf]
    public int Size;

    public RasConnectionState RasConnState;

    public int Error;

    /// <summary>
    /// ByValTStr sizes count characters including the terminator, so 17 leaves room for 16.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)] 
    public string DeviceType;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
    public string DeviceName;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
    public string PhoneNumber;

    public RasTunnelEndpoint LocalEndpoint;

    public RasTunnelEndpoint RemoteEndpoint;

    public RasConnectionSubState RasConnSubState;

    #endregion
}
