/*
 * Picks a foreground brush for a bound double with the same two thresholds as the background
 * converter, but with separate palettes for dark and light mode. The mode is read from the
 * settings service on each call. A value that is not a double gets that mode's default brush.
 */
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Extensions.DependencyInjection;
using NorroNix.Domain.Services;

namespace NorroNix.Converters;

public class ProgressForegroundConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var brushConverter = new BrushConverter();

        var settingService = App.ServiceProvider.GetRequiredService<ISettingsService>();

        if (settingService.IsDarkModeEnabled())
        {
            // Unlike the background converter, dark mode still looks at the value: 4.2 gives the
            // first brush, 1 the second, and anything below 0.1 gets the same string the
            // background converter returns in dark mode.
            if (value is double progressDark)
            {
                return progressDark switch
                {
                    >= 4 => brushConverter.ConvertFromString("#C66367")!,
                    >= 0.1 => brushConverter.ConvertFromString("#D4BC67")!,
                    _ => brushConverter.ConvertFromString("#292C4D")!
                };
            }

            return brushConverter.ConvertFromString("#292C4D")!;
        }

        // Below 0.1, including NaN, the light-mode result is the same string as the background
        // converter's light default.
        if (value is double progress)
        {
            return progress switch
            {
                >= 4 => brushConverter.ConvertFromString("#ECB9B9")!,
                >= 0.1 => brushConverter.ConvertFromString("#F2D15C")!,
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
