using System;
using Landeno.PhotometrySuite.Core.Public;
using UnifiedLuminaireDataTools.Abstract;
using UnifiedLuminaireDataTools.Abstract.DataItem;
using UnifiedLuminaireDataTools.Abstract.LightEmittingObj;
using UnifiedLuminaireDataTools.Abstract.Photometry;
using UnifiedLuminaireDataTools.Abstract.Sld;

namespace LuminaireDataTools.Abstracts
{
    public enum DispatchStatus
    {
        Sent,
        Failed,
        NoProduct,
        InvalidProduct,
        RalnerenNotRunning
    }

    public enum FileType
    {
        Unknown,
        ULD,
        SLD,
        /// <summary>
        /// EULUMDAT photometry.
        /// </summary>
        Ldt
    }

    public interface IUldDispatcher : IDisposable
    {
        DispatchStatus SendToProject(IUldProduct product);

        DispatchStatus SendToDatabase(IUldProduct product);
    }

    public interface IProductValidator : IDisposable
    {
        bool IsProductValid(IUldProduct uldProduct);
    }

    public interface IPhotometryLoader
    {
        IPhotometryData CreatePhotometryData(string file);

        IPhotometryData CreatePhotometryData(byte[] data);
    }

    public interface IFileHelper
    {
        /// <summary>
        /// The full local path of a plain or relative path or a file: URI; false for any other URI.
        /// </summary>
        bool TryGetLocalPath(string file, out string localPath);

        /// <summary>
        /// An absolute http or https URI; only the pattern is checked.
        /// </summary>
        bool TryGetUrl(string file, out Uri uri);

        /// <summary>
        /// Writes the bytes to a new temporary file; the path is set even when writing fails.
        /// </summary>
        bool TryToSaveTemporary(byte[] data, out string filePath);

        bool TryDelete(string filePath);

        bool Exists(string filePath);

        FileType GetFileType(string filePath);

        FileType GetFileType(byte[] data);
    }

    public interface IProductFactory
    {
        IUldProduct CreateUldProduct();

        ISldProduct CreateSldProduct();

        IUldDataItem CreateDataItem(IUldProduct product);

        IUldLightEmittingObject CreateLightEmittingObject(IUldDataItem dataItem, bool isEmergency);

        IUldPhotometricObject CreatePhotometricObject();

        bool IsUldReadable(byte[] data);
    }

    /// <summary>
    /// Fills the product model's objects from photometry data. isNew is true where the object was
    /// just created and so holds nothing else to fill.
    /// </summary>
    public interface IUldObjectEnricher
    {
        void Enrich(IUldProduct product, IPhotometryData photometryData, FileType fileType);

        void Enrich(IUldDataItem dataItem, IPhotometryData photometryData);

        void Enrich(IUldPhotometricObject photometricObject, IPhotometryData photometryData, bool isNew = false);

        void Enrich(IUldLightEmittingObject leo, IPhotometryData photometryData, bool isNew = false);
    }

    public interface IDownloader
    {
        byte[] Download(Uri uri);
    }
}

namespace LuminaireDataTools.Abstracts.Exceptions
{
    public class UnableToCreateTempFileException : Exception
    {
        public UnableToCreateTempFileException(string message) : base(message)
        {
        }
    }
}
