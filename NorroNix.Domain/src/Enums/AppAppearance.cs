/*
 * Three appearance choices, numbered 0 to 2. The System member carries the FollowSystem resource
 * key, while LightMode and DarkMode use keys that match their own names.
 */
using System.ComponentModel;
using NorroNix.Domain.Enums.Converters;
using NorroNix.Domain.Enums.Settings;
using NorroNix.Resources.Properties;

namespace NorroNix.Domain.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum AppAppearance
    {
        [LocalizedDescription("FollowSystem", typeof(Resources.Properties.Resources))]
        System,

        [LocalizedDescription("LightMode", typeof(Resources.Properties.Resources))]
        LightMode,

        [LocalizedDescription("DarkMode", typeof(Resources.Properties.Resources))]
        DarkMode
    }
}
