// Stands in for the interfaces of the unified luminaire data library (the ULD product model),
// which is not here: only the members that the suite calls.
using System;
using System.Collections.Generic;
using UnifiedLuminaireDataTools.Abstract.DataItem;

namespace UnifiedLuminaireDataTools.Abstract
{
    /// <summary>
    /// A luminaire product that can be loaded whole from a file.
    /// </summary>
    public interface IProduct : IDisposable
    {
        void LoadFile(string path);
    }

    public interface IUldProduct : IProduct
    {
        UldCreatorFlag CreatorFlag { get; set; }
        string Manufacturer { get; set; }
        IList<IUldDataItem> DataItems { get; }

        /// <summary>
        /// Replaces this product's content with the product saved in the bytes.
        /// </summary>
        void LoadFile(byte[] data);

        byte[] SaveToArray();
    }

    /// <summary>
    /// How a product came to be.
    /// </summary>
    public enum UldCreatorFlag
    {
        DirectCall,
        FromJson,
        FromParquetFile,
        FromCsvFile,
        XmlJson
    }
}

namespace UnifiedLuminaireDataTools.Abstract.DataItem
{
    using UnifiedLuminaireDataTools.Abstract.LightEmittingObj;

    public interface IUldDataItem
    {
        IList<IUldLightEmittingObject> LightEmittingObjs { get; }

        /// <summary>
        /// Length, width and height in metres.
        /// </summary>
        double[] Size { get; set; }
    }
}

namespace UnifiedLuminaireDataTools.Abstract.LightEmittingObj
{
    using UnifiedLuminaireDataTools.Abstract.Photometry;

    public interface IUldLightEmittingObject
    {
        IUldPhotometricObject PhotometricObject { get; set; }
        bool IsEmergency { get; set; }

        /// <summary>
        /// Lamp flux in lumens.
        /// </summary>
        double Flux { get; set; }

        double Wattage { get; set; }
    }
}

namespace UnifiedLuminaireDataTools.Abstract.Photometry
{
    public interface IUldPhotometricObject
    {
        string Url { get; set; }
        double[] CAngles { get; set; }
        double[] GammaAngles { get; set; }

        /// <summary>
        /// Intensities in cd/klm, one row of gamma values per C angle.
        /// </summary>
        double[][] Intensities { get; set; }

        /// <summary>
        /// Light output ratio in percent.
        /// </summary>
        double LightOutputRatio { get; set; }
    }
}

namespace UnifiedLuminaireDataTools.Abstract.Sld
{
    public interface ISldProduct : IProduct
    {
    }
}
