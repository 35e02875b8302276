using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace NorroNix.Extensions;

internal static class ObservableCollectionExtensions
{
    /// <summary>
    /// Reorders the collection in place, largest key first, so bound views move their rows instead
    /// of rebuilding them.
    /// </summary>
    public static Task SortDescending<T, TKey>(this ObservableCollection<T> collection, Func<T, TKey> keySelector)
    {
        var sorted = collection.OrderByDescending(keySelector).ToList();
        for (var i = 0; i < sorted.Count; i++)
        {
            collection.Move(collection.IndexOf(sorted[i]), i);
        }

        return Task.CompletedTask;
    }
}
