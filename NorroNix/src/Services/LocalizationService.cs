/*
 * Switches the running application's language by setting the .NET cultures and the resource
 * culture, refreshing the shared XAML text provider, and saving the choice in settings. At
 * startup, SetApplicationLanguage reapplies the saved language once a one-time flag is set.
 * Otherwise it derives a language from the system culture and sets the flag.
 */
using NorroNix.Domain.Enums;
using NorroNix.Domain.Extensions;
using NorroNix.Domain.Services;
using System.Globalization;
using NorroNix.Extensions;

namespace NorroNix.Services;

public class LocalizationService : ILocalizationService
{
    private readonly IOneTimeActionService _oneTimeActionService;
    private readonly ISettingsService _settingsService;

    public LocalizationService(ISettingsService settingsService, IOneTimeActionService oneTimeActionService)
    {
        _settingsService = settingsService;
        _oneTimeActionService = oneTimeActionService;
    }

    public async Task ChangeApplicationLanguage(Languages selectedLanguage)
    {
        var languageCultureInfo = selectedLanguage.ToLanguageCultureInfo();

        // DefaultThreadCurrentCulture covers threads created later, while the two current-thread
        // properties change the calling thread immediately.
        CultureInfo.DefaultThreadCurrentCulture = languageCultureInfo;
        CultureInfo.CurrentUICulture = languageCultureInfo;
        CultureInfo.CurrentCulture = languageCultureInfo;
        Resources.Properties.Resources.Culture = languageCultureInfo;
        // Refreshing the ObjectDataProvider makes bindings re-query it, so visible text picks up
        // the new Resources culture.
        ResxProvider.Instance.TextsProvider.Refresh();
        await _settingsService.SetLanguage(selectedLanguage);
    }

    public async Task SetApplicationLanguage()
    {
        // After the first run, the stored setting takes precedence over the operating system
        // culture.
        if (await _oneTimeActionService.GetIsActionCompletedAsync("ApplicationLanguageSet"))
        {
            await ChangeApplicationLanguage(_settingsService.Language);
            return;
        }

        await ChangeApplicationLanguage(ToLanguageEnum(CultureInfo.CurrentCulture));
        // The flag is set only after the language has been applied and saved, so a failure before
        // this point leaves it unset for the next start.
        await _oneTimeActionService.SetActionCompletedAsync("ApplicationLanguageSet");
    }

    private static Languages ToLanguageEnum(CultureInfo cultureInfo)
    {
        // Only exact culture names match; de-AT or pt-BR, for example, falls through to English.
        return cultureInfo.Name switch
        {
            ("zh-CN") => Languages.ChineseSimplified,
            ("zh-TW") => Languages.ChineseTraditional,
            ("en-US") => Languages.English,
            ("pl-PL") => Languages.Polish,
            ("ru-RU") => Languages.Russian,
            ("fr-FR") => Languages.French,
            ("ja-JP") => Languages.Japanese,
            ("de-DE") => Languages.German,
            ("ko-KR") => Languages.Korean,
            ("pt-PT") => Languages.Portuguese,
            ("es-ES") => Languages.Spanish,
            _ => Languages.English
        };
    }
}
