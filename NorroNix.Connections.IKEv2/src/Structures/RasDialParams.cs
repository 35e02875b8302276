/*
 * Carries the entry, number, user, password and domain that a dial uses, as fixed Unicode buffers
 * followed by integer and pointer fields.
 */
using System.Runtime.InteropServices;

using NorroNix.Connections.IKEv2.Ras.Native.Attributes;

namespace NorroNix.Connections.IKEv2.Ras.Structures;


[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
internal struct RasDialParams
{
    #region Properties
    [SizeOf]
    public int Size;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
    public string EntryName;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
    public string PhoneNumber;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
    public string CallbackNumber;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
    public string UserName;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
    [MaskedValue]
    public string Password;

    /// <summary>
    /// 16 characters including the terminator cap the domain at 15.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    public string Domain;

    public int SubEntry;

    /// <summary>
    /// IntPtr is pointer-sized, so the struct's total size and the offset of IfIndex differ between
    /// 32-bit and 64-bit processes.
    /// </summary>
    public IntPtr CallbackId;

    public int IfIndex;
    #endregion
}
