/*
 * Wraps one ServiceSidType value in a sequential Unicode layout fixed at 8192 bytes.
 */
using System.Runtime.InteropServices;
#pragma warning disable S3898;

namespace NorroNix.Worker.WireGuard.Structures;

[ComVisible(false)]
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Size = 8192)]
internal struct ServiceSidInfo
{
    public Win32.ServiceSidType serviceSidType;
}
