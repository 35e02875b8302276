/*
 * Info levels for ChangeServiceConfig2, matching the Win32 SERVICE_CONFIG constants.
 */
namespace NorroNix.Worker.WireGuard;

internal partial class Win32
{
internal enum ServiceConfigType
{
    Description = 1,
    SidInfo = 5
}
}
