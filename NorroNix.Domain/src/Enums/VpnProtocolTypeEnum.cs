using System.ComponentModel;
using NorroNix.Domain.Enums.Converters;

namespace NorroNix.Domain.Enums
{
    /// <summary>
    /// Display names come from Description attributes and are not localised.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum VpnProtocolTypeEnum
    {
        /// <summary>
        /// Auto has no description, so its enum name is shown.
        /// </summary>
        Auto,

        [Description("WireGuard®")]
        WireGuard,

        [Description("IPSec/IKEv2")]
        IKEv2,

        /// <summary>
        /// Connects through the IKEv2 manager; there is no L2TP code of its own.
        /// </summary>
        L2TP
    }
}
