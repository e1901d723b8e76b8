using System;
using System.Text.Json;
using LuminaireDataTools.Abstracts;
using UnifiedLuminaireDataTools;
using UnifiedLuminaireDataTools.Abstract;
using UnifiedLuminaireDataTools.Abstract.DataItem;
using UnifiedLuminaireDataTools.Abstract.LightEmittingObj;
using UnifiedLuminaireDataTools.Abstract.Photometry;
using UnifiedLuminaireDataTools.Abstract.Sld;

namespace LuminaireDataTools.Impl
{
    /// <summary>
    /// Creates the objects of the ULD product model.
    /// </summary>
    public sealed class ProductFactory : IProductFactory
    {
        private static IProductFactory _defaultInstance;

        public static IProductFactory DefaultInstance => _defaultInstance ?? (_defaultInstance = new ProductFactory());

        public IUldProduct CreateUldProduct() => new UldProduct();

        public ISldProduct CreateSldProduct() => new SldProduct();

        /// <summary>
        /// The item takes its place in the product as its index, 1 for the first.
        /// </summary>
        public IUldDataItem CreateDataItem(IUldProduct product)
            => new UldDataItem { Product = product, index = product.DataItems.Count + 1 };

        public IUldLightEmittingObject CreateLightEmittingObject(IUldDataItem dataItem, bool isEmergency)
            => new UldLightEmittingObject { IsEmergency = isEmergency };

        public IUldPhotometricObject CreatePhotometricObject() => new UldPhotometricObject();

        /// <summary>
        /// True when the bytes hold a saved product.
        /// </summary>
        public bool IsUldReadable(byte[] data)
        {
            if (data == null)
            {
                return false;
            }

            try
            {
                new UldProduct().LoadFile(data);
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }
    }
}
