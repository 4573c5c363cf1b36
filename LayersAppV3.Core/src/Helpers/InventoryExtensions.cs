/*
 * Merges inventory entries that share an ArItemId into one entry per id, whose Quantity is the
 * group total. The first entry of each group is reused and changed, so the items in the caller's
 * list are altered.
 */
using System.Collections.Generic;
using System.Linq;
using LayersDTO;

namespace LayersAppV3.Core.Helpers
{
    public static class InventoryExtensions
    {
        /// <summary>
        /// Eager: groups are computed and items mutated once, when this method is called.
        /// </summary>
        public static IEnumerable<InventoryItem> GroupByInventoryItem(this List<InventoryItem> list)
        {
            return list
                .GroupBy(i => i.ArItemId)
                .Select(g => CollectiveInventoryItemQuantity(g))
                .ToList();
        }

        private static InventoryItem CollectiveInventoryItemQuantity(IGrouping<System.Guid, InventoryItem> group)
        {
            var totalQ = group.Sum(item => item.Quantity);
            var first = group.First();
            // E.g. quantities 2 and 3 leave the first item with 5.
            first.Quantity = totalQ;

            return first;
        }
    }
}
