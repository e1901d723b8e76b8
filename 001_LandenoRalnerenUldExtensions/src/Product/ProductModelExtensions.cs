/*
 * Classifies a product by where its 3D model lives and exports the models of all its data items. A
 * product-level model makes the product M4D; otherwise any data item with a model, at any depth,
 * makes it M3D.
 */
using System.Collections.Generic;
using System.Linq;
using Landeno.Ralneren.UldExtensions.DataItem;
using Landeno.Ralneren.UldExtensions.DataTypes;
using Landeno.Ralneren.UnifiedLuminaireData;

namespace Landeno.Ralneren.UldExtensions.Product
{
    public static class ProductModelExtensions
    {
        public static bool IsM4DProduct(this IProductDisp6 product)
        {
            return product.HasModel3D() != 0;
        }

        public static bool IsM3DProduct(this IProductDisp6 product)
        {
            bool hasM4D = IsM4DProduct(product);
            bool hasM3DDataItems = HasM3DDataItems(product);
            // A product with its own model is never M3D, even when its data items also have
            // models.
            return !hasM4D && hasM3DDataItems;
        }

        public static bool IsModel3DProduct(this IProductDisp6 product)
        {
            return IsM4DProduct(product) || IsM3DProduct(product);
        }

        public static IEnumerable<Model3D> GetModel3Ds(this IProductDisp6 product)
        {
            // This is lazy, so each enumeration exports every model again through temporary files.
            return product.GetDataItems(true)
                .Where(di => di.HasModel3D() != 0)
                .Select(di => di.GetModel3D());
        }

        private static bool HasM3DDataItems(this IProductDisp6 product)
        {
            return product.GetDataItems().Any(di => di.HasModel3D() != 0);
        }
    }
}
