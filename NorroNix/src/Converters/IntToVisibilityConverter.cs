/*
 * Maps an integer to WPF Visibility so a bound element shows only for positive counts; ConvertBack
 * does no conversion.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NorroNix.Converters
{
    public class IntToVisibilityConverter : IValueConverter
    {
        public object? Convert(
            object? value,
            Type? targetType,
            object? parameter,
            CultureInfo? culture)
        {
            // The value is cast straight to int: 3 gives Visible, while 0 or -2 give Collapsed.
            return (int)value! > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object? ConvertBack(
            object? value,
            Type? targetType,
            object? parameter,
            CultureInfo? culture)
        {
            // Returning null means a two-way binding gets no value back from the target.
            return null;
        }
    }
}
