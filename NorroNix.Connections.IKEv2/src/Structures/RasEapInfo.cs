/*
 * Describes EAP data by byte count and pointer; the bytes live outside the struct and must outlive
 * native use.
 */
using System.Runtime.InteropServices;

using NorroNix.Connections.IKEv2.Ras.Native.Attributes;

namespace NorroNix.Connections.IKEv2.Ras.Structures;


[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct RasEapInfo
{
    [SizeOf]
    public int SizeofEapInfo;
    public IntPtr EapInfo;
}
