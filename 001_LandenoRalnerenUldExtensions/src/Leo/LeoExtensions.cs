/*
 * Lazily lists the light emitting objects held directly by one data item. Normal objects come
 * first, then emergency ones unless the caller excludes them.
 */
using System.Collections.Generic;
using Landeno.Ralneren.UnifiedLuminaireData;

namespace Landeno.Ralneren.UldExtensions.Leo
{
    public static class LeoExtensions
    {
        public static IEnumerable<ILightEmittingObjDisp8> GetLeos(this IDataItemDisp8 dataItem, bool includeEmergencyLeos = true)
        {
            for (int i = 0; i < dataItem.NrLightEmittingObj; i++)
            {
                yield return (ILightEmittingObjDisp8) dataItem.LightEmittingObj[i];
            }

            // Child data items are not visited here; ProductExtension.GetLeos covers the whole
            // tree.
            if (!includeEmergencyLeos)
            {
                yield break;
            }
            
            for (int i = 0; i < dataItem.NrEmergencyLightEmittingObj; i++)
            {
                yield return (ILightEmittingObjDisp8) dataItem.EmergencyLightEmittingObj[i];
            }
        }
    }
}
