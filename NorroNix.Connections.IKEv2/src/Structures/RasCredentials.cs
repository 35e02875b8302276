/*
 * Lays out the Win32 RAS credentials record with fixed-size inline Unicode buffers, and Mask marks
 * which credential fields are valid.
 */
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.Native.Attributes;
using System.Runtime.InteropServices;


namespace NorroNix.Connections.IKEv2.Ras.Structures;


[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 4)]
internal struct RasCredentials
{
    #region Properties

    [SizeOf]
    public int Size;

    public RASCM Mask;

    /// <summary>
    /// 257 characters including the terminator allow user names of up to 256 characters.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
    public string UserName;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
    public string Password;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    public string Domain;

    #endregion
}
