/*
 * Starts the data item walks from the product's top-level items and gathers light emitting objects
 * over the whole tree. Both walks are lazy and visit each parent before its children. The counter
 * is created inside the iterator, so the indexed walk restarts numbering at 1 each time it is
 * enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Landeno.Ralneren.UldExtensions.DataItem;
using Landeno.Ralneren.UldExtensions.DataTypes;
using Landeno.Ralneren.UldExtensions.Leo;
using Landeno.Ralneren.UnifiedLuminaireData;

namespace Landeno.Ralneren.UldExtensions.Product
{
    public static class ProductExtension
    {
        public static IEnumerable<IDataItemDisp8> GetDataItems(this IProductDisp6 uld, bool recursive = true)
        {
            for (int i = 0; i < uld.NrDataItems; i++)
            {
                var dataItem = (IDataItemDisp8)uld.DataItem[i];
                yield return dataItem;
                // With recursive false, only the top-level items come back; otherwise each one is
                // followed by all its descendants.
                if (recursive)
                {
                    foreach (var childDataItem in dataItem.GetDataItems())
                    {
                        yield return childDataItem;
                    }
                }
            }
        }
        
        public static IEnumerable<DataItemWithHierarchyIndex> GetDataItemsWithIndexes(this IProductDisp6 uld)
        {
            var hierarchyCounter = new DataItemIndexCounter();
            for (int i = 0; i < uld.NrDataItems; i++)
            {
                var dataItem = (IDataItemDisp8)uld.DataItem[i];
                var dataItemIndex = hierarchyCounter.NextIndex();
                // Top-level items get level 0 and parent 0. Parent 0 cannot clash with a real
                // index because the counter starts at 1.
                yield return new DataItemWithHierarchyIndex(0, 0, dataItemIndex, dataItem);
                foreach (var childDataItem in dataItem.GetDataItemsWithIndexes(1, dataItemIndex, hierarchyCounter))
                {
                    yield return childDataItem;
                }
            }
        }
        
        public static IEnumerable<ILightEmittingObjDisp8> GetLeos(this IProductDisp6 uld, bool includeEmergencyLeos = true)
        {
            // Every item in the tree is visited once and contributes only its own objects, so none
            // is counted twice.
            return uld.GetDataItems().SelectMany(di => di.GetLeos(includeEmergencyLeos));
        }
    }
}
