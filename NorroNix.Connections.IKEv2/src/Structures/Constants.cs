using System;



namespace NorroNix.Connections.IKEv2.Ras.Structures;

/// <summary>
/// Buffer lengths for the Remote Access native structures. They must match what the Windows API
/// expects, or string fields and structure sizes will not line up.
/// </summary>
internal static class Constants
{
	public const int DNLEN = 15; // Maximum length of a domain name
	public const int MaxDnsSuffix = 256;

	public const int MaxFacilities = 200; // Maximum length of X.25 facilities string

	public const int MaxPadType = 32; // Maximum length of X.25 PAD type

	public const int MaxPath = 260;
	public const int MaxUserData = 200; // Maximum length of X.25 user data string

	public const int MaxX25Address = 200; // Maximum length of X.25 address string

	public const int PWLEN = 256; // Maximum length of a password
	public const int RasMaxAreaCode = 10; // Maximum area code length
	public const int RasMaxDeviceName = 128; // Maximum device name length
	public const int RasMaxDeviceType = 16; // Maximum device type length
	public const int RasMaxEntryName = 256; // Maximum entry name length
	public const int RasMaxPhoneNumber = 128; // Maximum phone number length
	public const int UNLEN = 256; // Maximum length of a user name

	/// <summary>
	/// -1 is the Windows invalid handle value, which is different from a zero handle.
	/// </summary>
	public static readonly IntPtr InvalidHandleValue = new IntPtr(-1);
}
