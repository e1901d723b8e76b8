/*
 * Loads a product from a file by its full path, using a new ULDCreatorClass for each call. The
 * cast to IProductDisp6 throws if the object does not implement it.
 */
using System.IO;
using System.Security.Cryptography;
using Landeno.Ralneren.LuminaireDataTools;
using Landeno.Ralneren.UnifiedLuminaireData;

namespace Landeno.Ralneren.UldExtensions
{
    public static class UldCreationExtensions
    {
        public static IProductDisp6 ReadUld(this FileInfo fileInfo)
        {
            return (IProductDisp6)new ULDCreatorClass().CreateFromFile(fileInfo.FullName);
        }
    }
}
