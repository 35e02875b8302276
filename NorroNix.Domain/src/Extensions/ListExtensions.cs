using System.Collections.Generic;
using System.Linq;

namespace NorroNix.Domain.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// True when the two lists do not hold the same items, whatever their order.
        /// </summary>
        public static bool Differs<T>(this IList<T> first, IList<T> second)
        {
            return first.Count != second.Count || first.Except(second).Any() || second.Except(first).Any();
        }
    }
}
