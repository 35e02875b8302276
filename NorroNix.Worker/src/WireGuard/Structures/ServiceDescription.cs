/*
 * Carries the description text set through ChangeServiceConfig2, as a Unicode string in an
 * 8192-byte block.
 */
using System.Runtime.InteropServices;
#pragma warning disable S3898;

namespace NorroNix.Worker.WireGuard;

internal partial class Win32
{
[StructLayout(LayoutKind.Sequential, Size = 8192, CharSet = CharSet.Unicode), ComVisible(false)]
internal struct ServiceDescription
{
    public string lpDescription;
}
}
