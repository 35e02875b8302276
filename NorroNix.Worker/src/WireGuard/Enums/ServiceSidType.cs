/*
 * SID types set through ChangeServiceConfig2 at the SidInfo level, matching the Win32 values.
 */
using System;

namespace NorroNix.Worker.WireGuard;

internal partial class Win32
{
[Flags]
public enum ServiceSidType
{
    None = 0,
    Unrestricted = 1,
    Restricted = 3
}
}
