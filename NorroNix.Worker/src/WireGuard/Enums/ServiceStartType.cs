/*
 * Start types for CreateService; Demand starts the service only when requested.
 */
using System;

namespace NorroNix.Worker.WireGuard;

internal partial class Win32
{
[Flags]
internal enum ServiceStartType
{
    Boot = 0,
    System = 1,
    Auto = 2,
    Demand = 3,
    Disabled = 4
}
}
