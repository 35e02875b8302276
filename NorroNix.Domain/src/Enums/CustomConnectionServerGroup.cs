/*
 * Server group choices, numbered 0 to 5, each tagged with a LocalizedDescription resource key.
 * Fastest, Nearest, Streaming and MultiHop use keys that differ from their member names. Searching
 * resources by member name will therefore miss those four.
 */
using NorroNix.Domain.Enums.Converters;
using NorroNix.Domain.Enums.Settings;
using NorroNix.Resources.Properties;
using System.ComponentModel;

namespace NorroNix.Domain.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum CustomConnectionServerGroup
    {
        [LocalizedDescription("FastestLocation", typeof(Resources.Properties.Resources))]
        Fastest,

        [LocalizedDescription("NearestLocation", typeof(Resources.Properties.Resources))]
        Nearest,

        [LocalizedDescription("All", typeof(Resources.Properties.Resources))]
        All,

        /// <summary>
        /// The Streaming member uses the "Video" resource key.
        /// </summary>
        [LocalizedDescription("Video", typeof(Resources.Properties.Resources))]
        Streaming,

        [LocalizedDescription("SafeSwap", typeof(Resources.Properties.Resources))]
        SafeSwap,

        /// <summary>
        /// The resource key includes a trailing plus sign ("MultiHop+"), so it differs from the
        /// member name.
        /// </summary>
        [LocalizedDescription("MultiHop+", typeof(Resources.Properties.Resources))]
        MultiHop
    }
}
