namespace NorroNix.Connections.IKEv2.Ras.Infrastructure;

/// <summary>
/// Options of a dial, passed to RasDial as RDEOPT flags; the app sets none of them.
/// </summary>
public class RasDialerOptions
{
}
