using System.Linq;
using Landeno.PhotometrySuite.Core.Public;
using LuminaireDataTools.Abstracts;
using UnifiedLuminaireDataTools.Abstract;
using UnifiedLuminaireDataTools.Abstract.DataItem;
using UnifiedLuminaireDataTools.Abstract.LightEmittingObj;
using UnifiedLuminaireDataTools.Abstract.Photometry;

namespace LuminaireDataTools.Impl
{
    /// <summary>
    /// Fills the product model's objects from photometry data.
    /// </summary>
    public sealed class UldObjectEnricher : IUldObjectEnricher
    {
        private static IUldObjectEnricher _defaultInstance;

        public static IUldObjectEnricher DefaultInstance => _defaultInstance
                                                           ?? (_defaultInstance = new UldObjectEnricher(new PhotometrySuiteFactory()));

        /// <summary>
        /// Takes the factory that the loader parses with; enriching needs only the parsed data.
        /// </summary>
        public UldObjectEnricher(PhotometrySuiteFactory factory)
        {
        }

        /// <summary>
        /// The manufacturer is the photometry file's company.
        /// </summary>
        public void Enrich(IUldProduct product, IPhotometryData photometryData, FileType fileType)
        {
            product.Manufacturer = photometryData.Company;
        }

        /// <summary>
        /// The size in metres from the luminaire's millimetres; a round luminaire's width is its
        /// diameter.
        /// </summary>
        public void Enrich(IUldDataItem dataItem, IPhotometryData photometryData)
        {
            var width = photometryData.Width > 0 ? photometryData.Width : photometryData.Length;
            dataItem.Size = new[] { photometryData.Length / 1000, width / 1000, photometryData.Height / 1000 };
        }

        public void Enrich(IUldPhotometricObject photometricObject, IPhotometryData photometryData, bool isNew = false)
        {
            photometricObject.CAngles = photometryData.CAngles;
            photometricObject.GammaAngles = photometryData.GammaAngles;
            photometricObject.Intensities = photometryData.Intensities;
            photometricObject.LightOutputRatio = photometryData.LightOutputRatio;
        }

        /// <summary>
        /// Flux and wattage come from the first lamp set. An object that is not new has its linked
        /// photometric object filled from the same data.
        /// </summary>
        public void Enrich(IUldLightEmittingObject leo, IPhotometryData photometryData, bool isNew = false)
        {
            var lampSet = photometryData.LampSets.FirstOrDefault();
            leo.Flux = lampSet?.Flux ?? 0;
            leo.Wattage = lampSet?.Wattage ?? 0;
            if (!isNew && leo.PhotometricObject != null)
            {
                Enrich(leo.PhotometricObject, photometryData);
            }
        }
    }
}
