using NorroNix.Domain.Enums;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// The profile a WireGuard connection registers with.
    /// </summary>
    public interface IVpnProfileService
    {
        VpnProfile GetVpnProfile();
    }
}
