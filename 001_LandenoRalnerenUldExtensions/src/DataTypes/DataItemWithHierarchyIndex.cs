/*
 * Pairs a data item with its place in the walk. Top-level items have level 0 and parent index 0,
 * and every item has its own index from the shared counter.
 */
using Landeno.Ralneren.UnifiedLuminaireData;

namespace Landeno.Ralneren.UldExtensions.DataTypes
{
    public struct DataItemWithHierarchyIndex
    {
        public int HierarchyLevel { get; }
        public int ParentDataItemIndex { get; }
        public int DataItemIndex { get; }
        public IDataItemDisp8 DataItem { get; }

        public DataItemWithHierarchyIndex(int hierarchyLevel, int parentDataItemIndex, int dataItemIndex, IDataItemDisp8 dataItem)
        {
            HierarchyLevel = hierarchyLevel;
            ParentDataItemIndex = parentDataItemIndex;
            DataItemIndex = dataItemIndex;
            DataItem = dataItem;
        }
    }
}
