/*
 * Mirrors the native record of one active connection field by field, using Unicode strings and
 * 4-byte packing so that marshalling matches the native layout. String fields are fixed character
 * arrays whose sizes include the terminating null.
 */
using NorroNix.Connections.IKEv2.Ras.Dto;
using NorroNix.Connections.IKEv2.Ras.Native.Attributes;
using System.Runtime.InteropServices;

namespace NorroNix.Connections.IKEv2.Ras.Structures;


/// <summary>
/// Native record of one active connection, as RasEnumConnections fills it.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 4)]
internal struct RasConn
{
    #region Properties

    /// <summary>
    /// RasEnumConnections divides the native byte count by Marshal.SizeOf of this struct, so any
    /// change to these fields or their sizes changes that count.
    /// </summary>
    [SizeOf]
    public int Size;

    public IntPtr Handle;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
    public string EntryName;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
    public string DeviceType;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
    public string DeviceName;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MaxPath)]
    public string PhoneBook;

    public int SubEntry;

    public Guid EntryId;

    public int Flags;

    public Luid SessionId;

    public Guid CorrelationId;

    #endregion
}
