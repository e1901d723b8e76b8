using System;
using UnifiedLuminaireDataTools.Abstract;
using UnifiedLuminaireDataTools.Abstract.DataItem;
using UnifiedLuminaireDataTools.Abstract.LightEmittingObj;
using UnifiedLuminaireDataTools.Abstract.Photometry;

namespace LuminaireDataTools.Abstracts
{
    /// <summary>
    /// Creates products from local paths, URLs or bytes, fills existing objects from photometric
    /// files, and sends products to the running design application.
    /// </summary>
    public interface IUldCreator : IDisposable
    {
        DispatchStatus SendToProject(IUldProduct product);

        DispatchStatus SendToDatabase(IUldProduct product);

        /// <summary>
        /// An empty product flagged DirectCall.
        /// </summary>
        IUldProduct CreateEmptyUld();

        bool TryCreateUldFromBinary(byte[] data, out IUldProduct product);

        /// <summary>
        /// A product from a local file, or from an http(s) URL through CreateFromUrl; null for an
        /// unknown file type. Throws FileNotFoundException for a missing local file.
        /// </summary>
        IProduct CreateFromFile(string file);

        /// <summary>
        /// A product from a downloaded file; a local path goes to CreateFromFile, anything else
        /// throws ArgumentException.
        /// </summary>
        IProduct CreateFromUrl(string file);

        bool TryEnrichProduct(IUldProduct product, string file);

        bool TryEnrichProduct(IUldProduct product, byte[] data);

        /// <summary>
        /// Fills the photometric object from a local photometric file and sets its Url.
        /// </summary>
        bool TryEnrichPhotometricObj(IUldPhotometricObject photometricObject, string file);

        bool TryEnrichPhotometricObj(IUldPhotometricObject photometricObject, byte[] data);

        /// <summary>
        /// Fills the data item from a local photometric file.
        /// </summary>
        bool TryEnrichDataItem(IUldDataItem dataItem, string file);

        bool TryEnrichLightEmittingObj(IUldLightEmittingObject leo, string file);

        bool TryEnrichLightEmittingObj(IUldLightEmittingObject leo, byte[] data);
    }
}
