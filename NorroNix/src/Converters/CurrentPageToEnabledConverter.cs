/*
 * Turns the current page's view model into a boolean for a navigation control's enabled state. The
 * button named by the converter parameter is disabled while its own page is shown, and converting
 * back is not supported.
 */
namespace NorroNix.Converters;

using System;
using System.Globalization;
using System.Windows.Data;
using ViewModels.Contracts;
using ViewModels.Contracts.AtlasShield;
using ViewModels.Contracts.DataBreachContracts;
using ViewModels.Contracts.Referral;

public class CurrentPageToEnabledConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The parameter is matched as a string. For example, "Settings" with an ISettingsViewModel
        // gives false, while a null value or any unlisted parameter gives true. "Assistant" covers
        // several related pages.
        return parameter switch
        {
            "Home" => !(value is IFreeHomeViewModel || value is IPremiumHomeViewModel),

            "Assistant" => !(value is IAssistantViewModel || value is IAtlasShieldViewModel ||
                             value is IAtlasShieldInfoViewModel || value is IDataBreachEmailsListViewModel ||
                             value is IDataBreachInfoViewModel || value is IDataBreachViewModel ||
                             value is IProtectMyDevicesViewModel),

            "Settings" => !(value is ISettingsViewModel),
            "Account" => !(value is IAccountViewModel),
            "Support" => !(value is ISupportViewModel),
            "Referral" => !(value is IReferralViewModel),
            "Feedback" => !(value is IFeedbackViewModel),
            _ => true,
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
