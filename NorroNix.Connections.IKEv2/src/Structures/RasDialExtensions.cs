/*
 * Holds dialing options with EAP and device-specific blocks embedded inline, and its pointer
 * fields make its size differ between 32-bit and 64-bit processes.
 */
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.Native.Attributes;
using System.Runtime.InteropServices;

namespace NorroNix.Connections.IKEv2.Ras.Structures;


[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct RasDialExtensions
{
    #region Properties

    [SizeOf]
    public int Size;

    public RDEOPT Options;

    public IntPtr HwndParent;

    public IntPtr Reserved;

    public IntPtr Reserved1;

    public RasEapInfo RasEapInfo;

    /// <summary>
    /// Default struct marshaling turns bool into a 4-byte Win32 BOOL.
    /// </summary>
    public bool SkipPppAuth;

    public RasDevSpecificInfo RasDevSpecificInfo;

    #endregion
}
