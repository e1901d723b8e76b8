/*
 * Parses photometry from a path or from bytes. Each call makes a fresh parser from the one
 * factory, in Computed LOR mode, with the same arguments FileHelper.GetFileType uses. Bytes that
 * FileHelper classed as Ldt therefore parse the same way here.
 */
using System.IO;
using Landeno.PhotometrySuite.Core;
using Landeno.PhotometrySuite.Core.Public;
using LuminaireDataTools.Abstracts;

namespace LuminaireDataTools.Impl
{
    /// <summary>
    /// Reads photometry data from a file or from bytes through the photometry suite's parser.
    /// </summary>
    public sealed class PhotometryLoader : IPhotometryLoader
    {
        private readonly PhotometrySuiteFactory _factory;

        private static IPhotometryLoader _defaultInstance;

        public static IPhotometryLoader DefaultInstance => _defaultInstance
                                                          ?? (_defaultInstance = new PhotometryLoader(new PhotometrySuiteFactory()));

        public PhotometryLoader(PhotometrySuiteFactory factory)
        {
            _factory = factory;
        }

        public IPhotometryData CreatePhotometryData(string file)
        {
            // A missing or unreadable file throws here, before any parsing.
            using (var stream = File.OpenRead(file))
            {
                return _factory.CreatePhotometryParser(LorReturnMode.Computed).Parse(stream, false);
            }
        }

        public IPhotometryData CreatePhotometryData(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return _factory.CreatePhotometryParser(LorReturnMode.Computed).Parse(stream, false);
            }
        }
    }
}
