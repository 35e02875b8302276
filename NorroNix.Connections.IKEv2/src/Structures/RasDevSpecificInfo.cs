/*
 * Pairs a size with a pointer to device-specific data; only the pointer is marshaled, so that
 * memory is managed separately.
 */
using NorroNix.Connections.IKEv2.Ras.Native.Attributes;
using System.Runtime.InteropServices;


namespace NorroNix.Connections.IKEv2.Ras.Structures;


[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct RasDevSpecificInfo
{
    #region Properties

    [SizeOf]
    public int Size;

    public IntPtr DevSpecificInfo;

    #endregion
}
