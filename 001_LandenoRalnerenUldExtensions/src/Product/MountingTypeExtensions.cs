/*
 * Tells whether a product's mounting type falls into a group by testing its flags against a fixed
 * mask for that group. Each method casts the product's value to MountingType and asks whether the
 * mask holds all of its bits.
 */
using Landeno.Ralneren.UnifiedLuminaireData;

namespace Landeno.Ralneren.UldExtensions.Product
{
    public static class MountingTypeExtensions
    {
        /// <summary>
        /// Masks may share bits. The floor mask includes the single bit of the standing mask, so a
        /// product with only that bit counts as both floor mounted and standing mounted.
        /// </summary>
        private const MountingType FloorMountingTypes = (MountingType)130;
        private const MountingType WallMountingTypes = (MountingType)68;
        private const MountingType CeilingMountingTypes = (MountingType)3097;
        private const MountingType PoleMountingTypes = (MountingType)768;
        private const MountingType StandingMountingTypes = (MountingType)2;
        private const MountingType WorkingPlaneMountingTypes = (MountingType)32;
        private const MountingType SurfaceMountingTypes = (MountingType)1;

        public static bool IsFloorMounted(this IProductDisp6 uld)
        {
            var mountingFlags = (MountingType)uld.MountingType;
            // HasFlag is called on the mask with the product's value as argument. A value of 0
            // therefore passes every group, and a value spanning two groups fails any mask that
            // lacks one of its bits.
            return FloorMountingTypes.HasFlag(mountingFlags);
        }
        
        public static bool IsWallMounted(this IProductDisp6 uld)
        {
            var mountingFlags = (MountingType)uld.MountingType;
            return WallMountingTypes.HasFlag(mountingFlags);
        }
        
        public static bool IsCeillingMounted(this IProductDisp6 uld)
        {
            var mountingFlags = (MountingType)uld.MountingType;
            return CeilingMountingTypes.HasFlag(mountingFlags);
        }
        
        public static bool IsPoleMounted(this IProductDisp6 uld)
        {
            var mountingFlags = (MountingType)uld.MountingType;
            return PoleMountingTypes.HasFlag(mountingFlags);
        }
        
        public static bool IsStandingMounted(this IProductDisp6 uld)
        {
            var mountingFlags = (MountingType)uld.MountingType;
            return StandingMountingTypes.HasFlag(mountingFlags);
        }
        
        public static bool IsWorkingPlaneMounted(this IProductDisp6 uld)
        {
            var mountingFlags = (MountingType)uld.MountingType;
            return WorkingPlaneMountingTypes.HasFlag(mountingFlags);
        }
        
        public static bool IsSurfaceMounted(this IProductDisp6 uld)
        {
            var mountingFlags = (MountingType)uld.MountingType;
            // With flags 3, the mask 1 lacks bit 2 and the result is false; with flags 1 it is
            // true.
            return SurfaceMountingTypes.HasFlag(mountingFlags);
        }
    }
}
