using NorroNix.Domain.Enums;

namespace NorroNix.Connections.Data.Converters;

internal static class TypeToGroupCodeConverter
{
    public static string CodeFromGroupType(this GroupType type)
    {
        // TenGbps has no case and falls through to an empty string, so "10gbps" does not
        // round-trip.
        return type switch
        {
            GroupType.Free => "free",
            GroupType.Premium => "premium",
            GroupType.Streaming => "streaming",
            GroupType.Standard => "standard",
            GroupType.SafeSwap => "safeswap",
            GroupType.MultiHop => "multihop",
            _ => string.Empty
        };
    }
}
