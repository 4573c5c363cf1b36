/*
 * Wraps any sequence in a new ObservableCollection so callers can bind the result to
 * change-notifying UI lists.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LayersAppV3.Core.Helpers
{
    public static class ObservableCollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerable)
        {
            return new ObservableCollection<T>(enumerable);
        }
    }
}
