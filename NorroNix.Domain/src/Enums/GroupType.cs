/*
 * Server group kinds. Unknown is 0 and TenGbPs is 7.
 */
namespace NorroNix.Domain.Enums
{
    public enum GroupType
    {
        Unknown,

        Free,

        Premium,

        Streaming,

        Standard,

        SafeSwap,

        MultiHop,

        TenGbPs,
    };
}
