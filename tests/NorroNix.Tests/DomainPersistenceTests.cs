using NorroNix.Domain.Enums;
using NorroNix.Domain.Services;

namespace NorroNix.Tests;

public class DomainPersistenceTests
{
    [Fact]
    public async Task Settings_are_read_back_by_a_new_settings_service()
    {
        var folder = TestApp.NewDataFolder();
        using (var app = TestApp.Create(dataFolder: folder))
        {
            var settings = app.Get<ISettingsService>();
            await settings.SetVpnProtocolType(VpnProtocolTypeEnum.IKEv2);
            await settings.SetLanguage(Languages.German);
            await settings.SetApplicationAppearance(AppAppearance.DarkMode);
            await settings.SetApiResolutionType(ApiResolutionType.Manual);
            await settings.SetApiResolutionHostname("example.test");
        }

        using var restarted = TestApp.Create(dataFolder: folder);
        var read = restarted.Get<ISettingsService>();
        Assert.Equal(VpnProtocolTypeEnum.IKEv2, read.VpnProtocolType);
        Assert.Equal(Languages.German, read.Language);
        Assert.True(read.IsDarkModeEnabled());
        Assert.Equal(ApiResolutionType.Manual, read.ApiResolutionType);
        Assert.Equal("example.test", read.ApiResolutionHostname);
    }
}
