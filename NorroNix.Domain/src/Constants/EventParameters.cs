/*
 * Parameter value strings with mixed casing: PascalCase for Banner, Upgrade, MainButton and the
 * server list names, and lower snake_case for summer_sale, black_friday and default.
 */
namespace NorroNix.Domain.Constants
{
    public static class EventParameters
    {
        public const string Banner = "Banner";

        public const string Upgrade = "Upgrade";

        public const string SummerSale = "summer_sale";

        public const string Default = "default";

        public const string ServerListAll = "All";

        public const string ServerListStreaming = "Streaming";

        public const string ServerListMultiHop = "MultiHop";

        public const string ServerListSafeSwap = "SafeSwap";

        public const string MainButton = "MainButton";

        public const string BlackFriday = "black_friday";
    }
}
