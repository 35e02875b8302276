using NorroNix.Domain.Enums.Converters;
using NorroNix.Domain.Enums.Settings;
using NorroNix.Resources.Properties;
using System.ComponentModel;

namespace NorroNix.Domain.Enums
{
    /// <summary>
    /// Server group choices for auto and quick connect.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum CustomConnectionServerGroup
    {
        [LocalizedDescription("FastestLocation", typeof(Resources))]
        Fastest,

        [LocalizedDescription("NearestLocation", typeof(Resources))]
        Nearest,

        [LocalizedDescription("All", typeof(Resources))]
        All,

        /// <summary>
        /// Streaming is shown under the resource key "Video".
        /// </summary>
        [LocalizedDescription("Video", typeof(Resources))]
        Streaming,

        [LocalizedDescription("SafeSwap", typeof(Resources))]
        SafeSwap,

        /// <summary>
        /// Resource key contains a plus sign and must match exactly.
        /// </summary>
        [LocalizedDescription("MultiHop+", typeof(Resources))]
        MultiHop
    }
}
