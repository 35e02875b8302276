/*
 * Switches the WPF application between dark and light colour resources according to the stored
 * appearance setting. Each dictionary is loaded once, on first use, and the same instance is
 * reused afterwards so that Remove can find it in MergedDictionaries.
 */
using System;
using System.Windows;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Services;

namespace NorroNix.Services;

public class AppAppearanceService : IAppAppearanceService
{
    private readonly Lazy<ResourceDictionary> _darkModeResource = new(
        () => new ResourceDictionary
        {
            Source = new Uri("Theme/DarkModeColors.xaml", UriKind.RelativeOrAbsolute),
        });

    private readonly Lazy<ResourceDictionary> _lightModeResource = new(
        () => new ResourceDictionary
        {
            Source = new Uri("Theme/LightModeColors.xaml", UriKind.RelativeOrAbsolute),
        });

    private readonly ISettingsService _settingsService;

    public AppAppearanceService(ISettingsService settingsService)
    {
        _settingsService = settingsService;
    }

    public void ApplyTheme()
    {
        var isDarkMode = _settingsService.IsDarkModeEnabled();

        // The chosen theme is merged before the other one is removed.
        Application.Current.Resources.MergedDictionaries.Add(isDarkMode ? _darkModeResource.Value : _lightModeResource.Value);

        Application.Current.Resources.MergedDictionaries.Remove(isDarkMode ? _lightModeResource.Value : _darkModeResource.Value);
    }

    public async void SetApplicationAppearance(AppAppearance appAppearance)
    {
        // The setting is saved first so that ApplyTheme reads the new value back from the settings
        // service.
        await _settingsService.SetApplicationAppearance(appAppearance);
        ApplyTheme();
    }
}
