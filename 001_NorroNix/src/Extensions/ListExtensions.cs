using System;
using System.Collections.Generic;

namespace NorroNix.Extensions
{
    internal static class ListExtensions
    {
        /// <summary>
        /// Keeps the first element for each key, in source order, and evaluates lazily. For keys a,
        /// b, a, c it yields elements 1, 2 and 4.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(
            this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // Keys are compared with the default equality comparer.
            var seenKeys = new HashSet<TKey>();
            foreach (var element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
    }
}
