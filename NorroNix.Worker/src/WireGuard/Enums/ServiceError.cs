/*
 * Error-control levels passed to CreateService, matching the Win32 SERVICE_ERROR constants.
 */
using System;

namespace NorroNix.Worker.WireGuard;

internal partial class Win32
{
[Flags]
internal enum ServiceError
{
    Ignore = 0,
    Normal = 1,
    Severe = 2,
    Critical = 3
}
}
