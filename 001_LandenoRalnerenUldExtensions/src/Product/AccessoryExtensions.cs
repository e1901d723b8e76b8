/*
 * Stores a list of accessory combinations in a product as a JSON string under one user property,
 * and reads it back. Saving and reading must use the same property name and index, as both methods
 * here do.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using Landeno.Ralneren.UldExtensions.DataTypes;
using Landeno.Ralneren.UnifiedLuminaireData;

namespace Landeno.Ralneren.UldExtensions.Product
{
    public static class AccessoryExtensions
    {
        public static void SaveAccessories(this IProductDisp6 product, List<AccessoryCombination> accessoryCombinations)
        {
            DataContractJsonSerializer ser =
                new DataContractJsonSerializer(typeof(List<AccessoryCombination>));
            using (MemoryStream memStream = new MemoryStream())
            {
                ser.WriteObject(memStream, accessoryCombinations);
                // DataContractJsonSerializer writes UTF-8, so decoding with UTF8 gives back the
                // exact JSON text.
                string serializedJson = Encoding.UTF8.GetString(memStream.ToArray());

                product.AddUserProperty("Accessories", 0, "Accessories", serializedJson);
            }
        }

        public static List<AccessoryCombination> ReadAccessories(this IProductDisp6 product)
        {
            DataContractJsonSerializer ser =
                new DataContractJsonSerializer(typeof(List<AccessoryCombination>));

            product.GetUserProperty("Accessories", 0, out string _, out string serializedJson);
            
            // The JSON is turned back into UTF-8 bytes because the serializer reads from a stream,
            // not from a string.
            using (MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(serializedJson)))
            {
                return ser.ReadObject(memStream) as List<AccessoryCombination>;
            }
        }
    }
}
