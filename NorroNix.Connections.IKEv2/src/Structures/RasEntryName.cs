/*
 * Names one phone-book entry with its book type and path; the 257- and 261-character buffers
 * include the terminator, which caps the strings at 256 and 260 characters.
 */
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.Native.Attributes;
using System.Runtime.InteropServices;

namespace NorroNix.Connections.IKEv2.Ras.Structures;


[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 4)]
internal struct RasEntryName
{
    #region Properties

    [SizeOf]
    public int Size;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
    public string EntryName;

    public RasPhoneBookType PhoneBookType;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 261)]
    public string PhoneBookPath;

    #endregion
}
