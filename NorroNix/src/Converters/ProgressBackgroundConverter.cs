/*
 * Maps a bound double to a background brush, asking the settings service from the application's
 * service container on every call. In dark mode one fixed brush is returned whatever the value;
 * otherwise the value picks one of three brushes by threshold. Non-double values get the default
 * brush.
 */
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Extensions.DependencyInjection;
using NorroNix.Domain.Services;

namespace NorroNix.Converters;

public class ProgressBackgroundConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var brushConverter = new BrushConverter();

        var settingService = App.ServiceProvider.GetRequiredService<ISettingsService>();

        if (settingService.IsDarkModeEnabled())
        {
            return brushConverter.ConvertFromString("#292C4D")!;
        }

        if (value is double progress)
        {
            // Arms are checked top to bottom: 5 gives the first brush, 0.5 the second, and 0.05,
            // zero, negatives or NaN fall to the last.
            return progress switch
            {
                >= 4 => brushConverter.ConvertFromString("#FBF0F0")!,
                >= 0.1 => brushConverter.ConvertFromString("#FBF6E2")!,
                _ => brushConverter.ConvertFromString("#ffffff")!
            };
        }

        return brushConverter.ConvertFromString("#ffffff")!;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
