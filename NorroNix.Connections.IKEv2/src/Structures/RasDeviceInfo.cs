/*
 * Describes one RAS device by type and name, as inline Unicode buffers of 17 and 129 characters,
 * each including the terminator.
 */
using NorroNix.Connections.IKEv2.Ras.Native.Attributes;
using System.Runtime.InteropServices;


namespace NorroNix.Connections.IKEv2.Ras.Structures;


[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 4)]
internal struct RasDeviceInfo
{
    [SizeOf]
    public int Size;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
    public string DeviceType;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
    public string DeviceName;
}
