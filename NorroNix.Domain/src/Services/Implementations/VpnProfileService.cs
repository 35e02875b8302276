/*
 * Chooses the VPN profile from two settings: plain IP when Atlas Shield is off, otherwise detect
 * or block depending on the blocking setting.
 */
using NorroNix.Domain.Enums;

namespace NorroNix.Domain.Services.Implementations;

public class VpnProfileService : IVpnProfileService
{
    private readonly ISettingsService _settingsService;

    public VpnProfileService(ISettingsService settingsService)
    {
        _settingsService = settingsService;
    }

    public VpnProfile GetVpnProfile()
    {
        // With the shield off, the blocking setting is ignored.
        if (!_settingsService.IsAtlasShieldEnabled)
        {
            return VpnProfile.Ip;
        }

        if (!_settingsService.IsAtlasShieldBlockingEnabled)
        {
            return VpnProfile.SafeBrowsePlusDetect;
        }

        return VpnProfile.SafeBrowsePlusBlock;
    }
}
