/*
 * Lists two API resolution modes, numbered 0 and 1. Each member carries a LocalizedDescription
 * resource key, and the enum is bound to EnumDescriptionTypeConverter.
 */
using System.ComponentModel;
using NorroNix.Domain.Enums.Converters;
using NorroNix.Domain.Enums.Settings;
using NorroNix.Resources.Properties;

namespace NorroNix.Domain.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ApiResolutionType
    {
        [LocalizedDescription("AutomaticResolution", typeof(Resources.Properties.Resources))]
        Automatic,
        
        [LocalizedDescription("ManualResolution", typeof(Resources.Properties.Resources))]
        Manual
    }
}
