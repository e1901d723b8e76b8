/*
 * Turns local files, URLs and byte arrays into luminaire products or enriches existing objects,
 * and forwards finished ULD products to the dispatcher. Every path first detects the FileType:
 * Unknown yields null or false, SLD and ULD files are loaded as whole products, and any other type
 * is read by the photometry loader and passed through the object enricher. When a whole product is
 * enriched from a photometric file, a new data item, light emitting object and photometric object
 * are built, linked and appended to it. URL input is downloaded into a temporary file that is
 * deleted after parsing, and the caller's original string is kept as the photometric object's Url.
 */
using System;
using System.IO;
using Landeno.PhotometrySuite.Core.Public;
using UnifiedLuminaireDataTools.Abstract;
using UnifiedLuminaireDataTools.Abstract.DataItem;
using UnifiedLuminaireDataTools.Abstract.LightEmittingObj;
using UnifiedLuminaireDataTools.Abstract.Photometry;
using UnifiedLuminaireDataTools.Abstract.Sld;
using LuminaireDataTools.Abstracts;
using LuminaireDataTools.Abstracts.Exceptions;

namespace LuminaireDataTools.Impl
{
    public sealed class UldCreator : IUldCreator
    {
        private readonly IPhotometryLoader _photometryLoader;
        private readonly IUldDispatcher _uldDispatcher;
        private readonly IFileHelper _fileHelper;
        private readonly IProductFactory _productFactory;
        private readonly IUldObjectEnricher _uldObjectEnricher;
        private readonly IDownloader _downloader;
        /// <summary>
        /// Set only by the parameterless constructor, which creates every collaborator itself; it
        /// makes Dispose and the finalizer dispose the dispatcher as well.
        /// </summary>
        private readonly bool _shouldDispose;

        private static IUldCreator _defaultInstance;

        /// <summary>
        /// Lazily built from each collaborator's own shared default instance through the injecting
        /// constructor, so it never disposes them.
        /// </summary>
        public static IUldCreator DefaultInstance => _defaultInstance
                                                     ?? (_defaultInstance = new UldCreator(
                                                             PhotometryLoader.DefaultInstance,
                                                             UldDispatcher.DefaultInstance,
                                                             FileHelper.DefaultInstance,
                                                             ProductFactory.DefaultInstance,
                                                             UldObjectEnricher.DefaultInstance,
                                                             Downloader.DefaultInstance));

        public UldCreator()
        {
            // One photometry factory is shared by the loader, the file helper and the enricher;
            // the product factory is created before the file helper because the file helper
            // receives it.
            var factory = new PhotometrySuiteFactory();

            _photometryLoader = new PhotometryLoader(factory);
            _uldDispatcher = new UldDispatcher();
            _productFactory = new ProductFactory();
            _fileHelper = new FileHelper(factory, _productFactory);
            _uldObjectEnricher = new UldObjectEnricher(factory);
            _downloader = new Downloader();
            _shouldDispose = true;
        }

        public UldCreator(IPhotometryLoader photometryLoader, IUldDispatcher uldDispatcher,
                           IFileHelper fileHelper, IProductFactory productFactory,
                           IUldObjectEnricher uldObjectEnricher, IDownloader downloader)
        {
            _photometryLoader = photometryLoader;
            _uldDispatcher = uldDispatcher;
            _fileHelper = fileHelper;
            _productFactory = productFactory;
            _uldObjectEnricher = uldObjectEnricher;
            _downloader = downloader;
            _shouldDispose = false;
        }

        /// <summary>
        /// Both send methods delegate unchanged, so validation and the returned status come
        /// entirely from the dispatcher.
        /// </summary>
        public DispatchStatus SendToProject(IUldProduct product) => _uldDispatcher.SendToProject(product);

        public DispatchStatus SendToDatabase(IUldProduct product) => _uldDispatcher.SendToDatabase(product);

        public IUldProduct CreateEmptyUld()
        {
            var product = _productFactory.CreateUldProduct();
            // DirectCall is not among the flags ProductValidator accepts unchecked, so an empty
            // product sent through a dispatcher using it goes through the manufacturer checks.
            product.CreatorFlag = UldCreatorFlag.DirectCall;

            return product;
        }

        public bool TryCreateUldFromBinary(byte[] data, out IUldProduct product)
        {
            product = null;
            // Unreadable data returns false before any product is created, so the out value is
            // null on every false result.
            if (!_productFactory.IsUldReadable(data))
            {
                return false;
            }

            try
            {
                product = _productFactory.CreateUldProduct();
                product.LoadFile(data);
                return true;
            }
            catch
            {
                // The null-conditional covers CreateUldProduct itself throwing, when product still
                // holds the null assigned above; a product that failed to load is disposed and
                // never handed out.
                product?.Dispose();
                product = null;
                return false;
            }
        }

        /// <inheritdoc cref="IUldCreator"/>
        public IProduct CreateFromFile(string file)
        {
            if (string.IsNullOrWhiteSpace(file))
            {
                throw new ArgumentException(nameof(file) + " must not be null, empty or whitespace", nameof(file));
            }

            // A local path is tried before a URL; the original string is passed along as the
            // location that a photometric result records as its Url.
            if (_fileHelper.TryGetLocalPath(file, out var localPath))
            {
                return CreateFromFileInternal(localPath, file);
            }

            // to only test the pattern we do not test it's existance
            if (!_fileHelper.TryGetUrl(file, out _))
            {
                // A string that is neither a local path nor URL-shaped gives null rather than an
                // exception.
                return null;
            }

            return CreateFromUrl(file);
        }

        /// <inheritdoc cref="IUldCreator"/>
        public IProduct CreateFromUrl(string file)
        {
            if (string.IsNullOrWhiteSpace(file))
            {
                throw new ArgumentException(nameof(file) + " must not be null, empty or whitespace", nameof(file));
            }

            if (!_fileHelper.TryGetUrl(file, out var uri))
            {
                // A string that is not a URL but is a local path is handed to CreateFromFile, so
                // either entry point accepts both forms.
                if (_fileHelper.TryGetLocalPath(file, out _))
                {
                    return CreateFromFile(file);
                }

                throw new ArgumentException(nameof(file) + " must be a valid URL", nameof(file));
            }

            var bytes = _downloader.Download(uri);
            // Saving happens before the try block, so when it fails there is no temporary file to
            // delete and the exception is thrown directly.
            if (!_fileHelper.TryToSaveTemporary(bytes, out var filePath))
            {
                throw new UnableToCreateTempFileException("Unable to create temporaryfile at " + filePath);
            }
            // The finally deletes the temporary file whether parsing succeeds or throws; the
            // original URL, not the temporary path, is passed on as the recorded location.
            try
            {
                return CreateFromFileInternal(filePath, file);
            }
            finally
            {
                _fileHelper.TryDelete(filePath);
            }
        }

        public bool TryEnrichProduct(IUldProduct product, string file)
        {
            // Unlike CreateFromFile, a string that is not a local path just returns false; URLs
            // are not downloaded here.
            return _fileHelper.TryGetLocalPath(file, out var filepath)
                   && TryEnrichProductInternal(product, filepath, file);
        }

        public bool TryEnrichProduct(IUldProduct product, byte[] data)
        {
            // Byte input has no existence check: a ULD buffer is loaded into the given product,
            // and photometric data appends a new data item graph without setting any Url, since
            // there is no source location.
            var filetype = _fileHelper.GetFileType(data);
            switch (filetype)
            {
                case FileType.Unknown:
                case FileType.SLD: return false;
                case FileType.ULD:
                    product.LoadFile(data);
                    return true;
            }

            var photometryData = _photometryLoader.CreatePhotometryData(data);
            EnrichUldProductFromPhotometricFile(product, photometryData, filetype);
            return true;
        }

        private IProduct CreateFromFileInternal(string file, string url)
        {
            // A missing file throws here, while the TryEnrich paths return false for the same
            // case.
            if (!_fileHelper.Exists(file))
            {
                throw new FileNotFoundException("File " + file + " not exists", file);
            }

            var fileType = _fileHelper.GetFileType(file);
            switch (fileType)
            {
                // Unknown types give null; SLD, ULD and photometric files each yield a new product
                // that the caller then owns.
                case FileType.Unknown:
                    return null;
                case FileType.SLD:
                    return CreateSld(file);
                case FileType.ULD:
                    return CreateUld(file);

                default:
                    return CreateUldFromPhotometricFile(file, url, fileType);
            }
        }

        private IProduct CreateUldFromPhotometricFile(string file, string url, FileType fileType)
        {
            var uld = _productFactory.CreateUldProduct();

            EnrichUldProductFromPhotometricFile(uld, file, url, fileType);

            return uld;
        }

        private bool TryEnrichProductInternal(IUldProduct product, string file, string url)
        {
            if (!_fileHelper.Exists(file))
            {
                return false;
            }

            // Same type dispatch as CreateFromFileInternal, but applied to an existing product:
            // ULD content is loaded into it, while SLD and Unknown return false.
            var fileType = _fileHelper.GetFileType(file);
            switch (fileType)
            {
                case FileType.Unknown:
                case FileType.SLD: return false;
                case FileType.ULD:
                    product.LoadFile(file);
                    return true;
            }

            EnrichUldProductFromPhotometricFile(product, file, url, fileType);

            return true;
        }

        private void EnrichUldProductFromPhotometricFile(IUldProduct product,
                                                          string file,
                                                          string url,
                                                          FileType fileType)
        {
            var photometryData = _photometryLoader.CreatePhotometryData(file);

            // The returned photometric object is the one just linked into the product, so the Url
            // lands only on the newly added graph.
            EnrichUldProductFromPhotometricFile(product, photometryData, fileType).Url = url;
        }

        private IUldPhotometricObject EnrichUldProductFromPhotometricFile(IUldProduct product,
                                                                           IPhotometryData photometryData,
                                                                           FileType fileType)
        {
            // Each call builds a fresh graph of one data item holding one light emitting object
            // that points to one photometric object, and adds it instead of updating objects
            // already on the product.
            var dataItem = _productFactory.CreateDataItem(product);
            var leo = _productFactory.CreateLightEmittingObject(dataItem, false);
            var photometricObject = _productFactory.CreatePhotometricObject();

            // All four objects are enriched from the same photometry data before any reference is
            // set; only the product-level call also receives the file type.
            _uldObjectEnricher.Enrich(product, photometryData, fileType);
            _uldObjectEnricher.Enrich(dataItem, photometryData);
            _uldObjectEnricher.Enrich(photometricObject, photometryData, true);
            _uldObjectEnricher.Enrich(leo, photometryData, true);

            // set references
            leo.PhotometricObject = photometricObject;
            dataItem.LightEmittingObjs.Add(leo);
            product.DataItems.Add(dataItem);

            // Returning the photometric object lets the file-based caller set its Url, while the
            // byte-based caller leaves it unset.
            return photometricObject;
        }

        /// <inheritdoc cref="IUldCreator"/>
        public bool TryEnrichPhotometricObj(IUldPhotometricObject photometricObject, string file)
        {
            // The original string is kept as the Url; a string that is not a local path returns
            // false without any file access.
            return _fileHelper.TryGetLocalPath(file, out var filepath)
                   && TryEnrichPhotometricObjInternal(photometricObject, filepath, file);
        }

        public bool TryEnrichPhotometricObj(IUldPhotometricObject photometricObject, byte[] data)
        {
            // Only photometric types are accepted; this byte overload sets no Url because it has
            // no location.
            var filetype = _fileHelper.GetFileType(data);
            switch (filetype)
            {
                case FileType.Unknown:
                case FileType.ULD:
                case FileType.SLD:
                    return false;
            }

            var photometryData = _photometryLoader.CreatePhotometryData(data);
            _uldObjectEnricher.Enrich(photometricObject, photometryData);
            return true;
        }

        private bool TryEnrichPhotometricObjInternal(IUldPhotometricObject photometricObject, string file, string url)
        {
            if (!_fileHelper.Exists(file))
            {
                return false;
            }

            var fileType = _fileHelper.GetFileType(file);
            switch (fileType)
            {
                case FileType.Unknown:
                case FileType.ULD:
                case FileType.SLD:
                    return false;
            }

            var photometryData = _photometryLoader.CreatePhotometryData(file);

            _uldObjectEnricher.Enrich(photometricObject, photometryData);
            // The Url is set only after enrichment has run, and only on this file-based path.
            photometricObject.Url = url;

            return true;
        }

        /// <inheritdoc cref="IUldCreator"/>
        public bool TryEnrichDataItem(IUldDataItem dataItem, string file)
        {
            // Data items receive no Url, so only the local path is passed on; there is no byte
            // overload for this target.
            return _fileHelper.TryGetLocalPath(file, out var filepath)
                   && TryEnrichDataItemInternal(dataItem, filepath);
        }

        private bool TryEnrichDataItemInternal(IUldDataItem dataItem, string file)
        {
            if (!_fileHelper.Exists(file))
            {
                return false;
            }

            var fileType = _fileHelper.GetFileType(file);
            switch (fileType)
            {
                case FileType.Unknown:
                case FileType.ULD:
                case FileType.SLD:
                    return false;
            }

            var photometryData = _photometryLoader.CreatePhotometryData(file);
            _uldObjectEnricher.Enrich(dataItem, photometryData);

            return true;
        }

        public bool TryEnrichLightEmittingObj(IUldLightEmittingObject leo, string file)
        {
            return _fileHelper.TryGetLocalPath(file, out var filepath)
                   && TryEnrichLightEmittingObjInternal(leo, filepath, file);
        }

        public bool TryEnrichLightEmittingObj(IUldLightEmittingObject leo, byte[] data)
        {
            var filetype = _fileHelper.GetFileType(data);
            switch (filetype)
            {
                case FileType.Unknown:
                case FileType.ULD:
                case FileType.SLD:
                    return false;
            }

            var photometryData = _photometryLoader.CreatePhotometryData(data);
            _uldObjectEnricher.Enrich(leo, photometryData);
            return true;
        }

        private bool TryEnrichLightEmittingObjInternal(IUldLightEmittingObject leo, string file, string url)
        {
            if (!_fileHelper.Exists(file))
            {
                return false;
            }

            var fileType = _fileHelper.GetFileType(file);
            switch (fileType)
            {
                case FileType.Unknown:
                case FileType.ULD:
                case FileType.SLD:
                    return false;
            }

            var photometryData = _photometryLoader.CreatePhotometryData(file);

            _uldObjectEnricher.Enrich(leo, photometryData);

            // A light emitting object without a photometric object is still enriched and counts as
            // success; it simply gets no Url.
            if (null != leo.PhotometricObject)
            {
                leo.PhotometricObject.Url = url;
            }

            return true;
        }

        private IProduct CreateSld(string file)
        {
            var sld = _productFactory.CreateSldProduct();
            // If loading throws, the new product is disposed before the exception is rethrown, so
            // the caller receives either a fully loaded product, which it then owns, or the
            // original exception.
            try
            {
                sld.LoadFile(file);
            }
            catch
            {
                sld.Dispose();
                throw;
            }

            return sld;
        }

        private IProduct CreateUld(string file)
        {
            // Same dispose-and-rethrow rule as CreateSld, applied to ULD files.
            var uld = _productFactory.CreateUldProduct();
            try
            {
                uld.LoadFile(file);
            }
            catch
            {
                uld.Dispose();
                throw;
            }
            return uld;
        }

        #region dispose implementation

        public void Dispose()
        {
            DisposeDispatcher();
            GC.SuppressFinalize(this);
        }

        ~UldCreator()
        {
            DisposeDispatcher();
        }

        private void DisposeDispatcher()
        {
            // Only the dispatcher is disposed here, and only when this instance created it through
            // the parameterless constructor.
            if (!_shouldDispose)
            {
                return;
            }

            _uldDispatcher.Dispose();
        }

        #endregion
    }
}
