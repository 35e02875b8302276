namespace NorroNix.Worker.WireGuard.Enums;

/// <summary>
/// Information levels passed to ChangeServiceConfig2.
/// </summary>
internal enum ServiceConfigType
{
    Description = 1,
    SidInfo = 5
}
