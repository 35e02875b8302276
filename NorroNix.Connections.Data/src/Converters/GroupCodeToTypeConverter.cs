using NorroNix.Domain.Enums;

namespace NorroNix.Connections.Data.Converters;

/// <summary>
/// Extension class for converting service group code to enum.
/// </summary>
internal static class GroupCodeToTypeConverter
{
    /// <summary>
    /// Returns group type from input string.
    /// </summary>
    /// <param name="code">Group code.</param>
    /// <returns>GroupType enum. 0: Unknown.</returns>
    public static GroupType GroupTypeFromCode(this string code)
    {
        // The match is exact and case-sensitive, so "Premium" maps to Unknown.
        return code switch
        {
            "free" => GroupType.Free,
            "premium" => GroupType.Premium,
            "streaming" => GroupType.Streaming,
            "standard" => GroupType.Standard,
            "safeswap" => GroupType.SafeSwap,
            "multihop" => GroupType.MultiHop,
            "10gbps" => GroupType.TenGbPs,
            _ => GroupType.Unknown
        };
    }

    /// <summary>
    /// Only free and premium are plan types; any other code, such as "streaming", maps to Unknown.
    /// </summary>
    public static UserGroupType UserGroupTypeFromCode(this string code)
    {
        return code switch
        {
            "free" => UserGroupType.Free,
            "premium" => UserGroupType.Premium,
            _ => UserGroupType.Unknown
        };
    }
}
