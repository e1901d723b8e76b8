/*
 * Walks the tree of data items, upward to the owning product and downward through child items,
 * parent before children. The downward walks are lazy, so items are read only as the caller
 * iterates.
 */
using System.Collections.Generic;
using Landeno.Ralneren.UldExtensions.DataTypes;
using Landeno.Ralneren.UnifiedLuminaireData;

namespace Landeno.Ralneren.UldExtensions.DataItem
{
    public static class DataItemExtensions
    {
        public static IProductDisp6 GetParentProduct(this IDataItemDisp8 dataItem)
        {
            // Climbs one parent per call until it finds an item flagged as a direct product child;
            // a top-level item returns at once.
            if (dataItem.IsProductChild != 0)
            {
                return (IProductDisp6) dataItem.Product;
            }

            return ((IDataItemDisp8)dataItem.DataItemParent).GetParentProduct();
        }

        public static IEnumerable<IDataItemDisp8> GetDataItems(this IDataItemDisp8 dataItem, bool recursive = true)
        {
            for (var i = 0; i < dataItem.NrDataItems; i++)
            {
                var childDataItem = (IDataItemDisp8)dataItem.DataItem[i];
                yield return childDataItem;
                // With children A (holding A1) and B, the order is A, A1, B. The nested call uses
                // the default of true, so depth is unlimited below this point.
                if (recursive)
                {
                    foreach(var subChildDataItem in childDataItem.GetDataItems())
                        yield return subChildDataItem;
                }
            }
        }
        
        internal static IEnumerable<DataItemWithHierarchyIndex> GetDataItemsWithIndexes(this IDataItemDisp8 dataItem, int hierarchyLevel, int parentIndex, DataItemIndexCounter dataItemIndexCounter)
        {
            for (var i = 0; i < dataItem.NrDataItems; i++)
            {
                var childDataItem = (IDataItemDisp8)dataItem.DataItem[i];
                // One counter is shared by the whole walk and numbers items in the order they are
                // yielded, starting at 1. With A (holding A1) and B at the top, A gets 1, A1 gets
                // 2 with parent 1, and B gets 3.
                var dataItemIndex = dataItemIndexCounter.NextIndex();
                yield return new DataItemWithHierarchyIndex(hierarchyLevel, parentIndex, dataItemIndex, childDataItem);
                foreach(var subChildDataItem in childDataItem.GetDataItemsWithIndexes(hierarchyLevel + 1, dataItemIndex, dataItemIndexCounter))
                    yield return subChildDataItem;
            }
        }
    }
}
