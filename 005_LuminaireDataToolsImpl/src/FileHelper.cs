/*
 * Handles paths, URLs and temporary files, and works out a file's type: by extension for a path,
 * and for bytes by trying the product factory's ULD reader first and then the photometry parser.
 * The two type checks are linked through TryToSaveTemporary, which names the temporary file with
 * the extension of the detected byte type, so GetFileType on that path later gives the same
 * answer. Bytes are only ever classed as ULD, Ldt or Unknown, never SLD.
 */
using System;
using System.IO;
using Landeno.PhotometrySuite.Core;
using Landeno.PhotometrySuite.Core.Public;
using LuminaireDataTools.Abstracts;

namespace LuminaireDataTools.Impl
{
    /// <summary>
    /// Path, URL and temporary file handling, and the type of a file by its extension or of bytes
    /// by what can read them.
    /// </summary>
    public sealed class FileHelper : IFileHelper
    {
        private readonly PhotometrySuiteFactory _factory;
        private readonly IProductFactory _productFactory;

        private static IFileHelper _defaultInstance;

        /// <summary>
        /// Built on first read, with a new photometry factory and the shared ProductFactory
        /// instance.
        /// </summary>
        public static IFileHelper DefaultInstance => _defaultInstance
                                                    ?? (_defaultInstance = new FileHelper(new PhotometrySuiteFactory(), ProductFactory.DefaultInstance));

        public FileHelper(PhotometrySuiteFactory factory, IProductFactory productFactory)
        {
            _factory = factory;
            _productFactory = productFactory;
        }

        public bool TryGetLocalPath(string file, out string localPath)
        {
            localPath = null;
            // A relative path fails the absolute parse and leaves uri null; an absolute http URL
            // parses but is not a file, so it gives false with localPath null.
            if (Uri.TryCreate(file, UriKind.Absolute, out var uri) && !uri.IsFile)
            {
                return false;
            }

            try
            {
                // For a file: URI the scheme is stripped through LocalPath; a plain or relative
                // path is resolved against the current directory. A null file gets here with uri
                // null, and GetFullPath(null) throws ArgumentNullException, an ArgumentException,
                // so the result is false.
                localPath = Path.GetFullPath(uri?.LocalPath ?? file);
                return true;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
                return false;
            }
        }

        public bool TryGetUrl(string file, out Uri uri)
        {
            return Uri.TryCreate(file, UriKind.Absolute, out uri)
                   && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// The file gets the extension of the bytes' type, so that it is read as that type.
        /// </summary>
        public bool TryToSaveTemporary(byte[] data, out string filePath)
        {
            var fileType = GetFileType(data);
            // For example, EULUMDAT bytes give Ldt and so ".ldt", and ULD bytes give ".uld". These
            // are the same extensions GetFileType(string) matches.
            var extension = fileType == FileType.Unknown ? ".tmp" : "." + fileType.ToString().ToLowerInvariant();
            // The path is set before writing, so a caller can still clean it up after a failed
            // write.
            filePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            try
            {
                File.WriteAllBytes(filePath, data);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }

        public bool TryDelete(string filePath)
        {
            try
            {
                // File.Delete does not throw for a file that does not exist, so a missing file
                // counts as deleted.
                File.Delete(filePath);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                return false;
            }
        }

        public bool Exists(string filePath) => File.Exists(filePath);

        public FileType GetFileType(string filePath)
        {
            // Only the extension counts, so "A.LDT" gives Ldt whatever the content is.
            switch (Path.GetExtension(filePath).ToLowerInvariant())
            {
                case ".uld": return FileType.ULD;
                case ".sld": return FileType.SLD;
                case ".ldt": return FileType.Ldt;
                default: return FileType.Unknown;
            }
        }

        public FileType GetFileType(byte[] data)
        {
            // ULD is tried first, so bytes the product loader accepts are never sent to the
            // photometry parser. Null data fails here and then throws in MemoryStream, which gives
            // Unknown.
            if (_productFactory.IsUldReadable(data))
            {
                return FileType.ULD;
            }

            try
            {
                using (var stream = new MemoryStream(data))
                {
                    // The parsed data is thrown away; all that matters is whether parsing throws.
                    _factory.CreatePhotometryParser(LorReturnMode.Computed).Parse(stream, false);
                    return FileType.Ldt;
                }
            }
            catch (Exception)
            {
                // Whatever the parser can't read is of no known type.
                return FileType.Unknown;
            }
        }
    }
}
