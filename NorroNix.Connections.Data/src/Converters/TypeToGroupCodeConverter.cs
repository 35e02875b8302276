using NorroNix.Domain.Enums;

namespace NorroNix.Connections.Data.Converters;

internal static class TypeToGroupCodeConverter
{
    public static string CodeFromGroupType(this GroupType type)
    {
        // Each code is the one GroupTypeFromCode reads back; Unknown gives an empty string.
        return type switch
        {
            GroupType.Free => "free",
            GroupType.Premium => "premium",
            GroupType.Streaming => "streaming",
            GroupType.Standard => "standard",
            GroupType.SafeSwap => "safeswap",
            GroupType.MultiHop => "multihop",
            GroupType.TenGbPs => "10gbps",
            _ => string.Empty
        };
    }
}
