// Stands in for the product classes of the unified luminaire data library, which is not here. A
// saved product (SaveToArray, a .uld or .sld file) is the JSON of its product tree.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnifiedLuminaireDataTools.Abstract;
using UnifiedLuminaireDataTools.Abstract.DataItem;
using UnifiedLuminaireDataTools.Abstract.LightEmittingObj;
using UnifiedLuminaireDataTools.Abstract.Photometry;
using UnifiedLuminaireDataTools.Abstract.Sld;

namespace UnifiedLuminaireDataTools
{
    public class UldProduct : IUldProduct
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            Converters =
            {
                new ClassConverter<IUldDataItem, UldDataItem>(),
                new ClassConverter<IUldLightEmittingObject, UldLightEmittingObject>(),
                new ClassConverter<IUldPhotometricObject, UldPhotometricObject>()
            }
        };

        public UldCreatorFlag CreatorFlag { get; set; }
        public string Manufacturer { get; set; }
        public IList<IUldDataItem> DataItems { get; set; } = new List<IUldDataItem>();

        public void LoadFile(string path) => LoadFile(File.ReadAllBytes(path));

        /// <summary>
        /// Throws JsonException when the bytes hold no saved product.
        /// </summary>
        public void LoadFile(byte[] data)
        {
            var loaded = JsonSerializer.Deserialize<UldProduct>(data, Options)
                         ?? throw new JsonException("The data hold no product.");
            CreatorFlag = loaded.CreatorFlag;
            Manufacturer = loaded.Manufacturer;
            DataItems = loaded.DataItems;
        }

        public byte[] SaveToArray() => JsonSerializer.SerializeToUtf8Bytes(this, Options);

        public void Dispose()
        {
        }

        /// <summary>
        /// Reads and writes an interface-typed member as its one class.
        /// </summary>
        private sealed class ClassConverter<TInterface, TClass> : JsonConverter<TInterface> where TClass : TInterface
        {
            public override TInterface Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
                => JsonSerializer.Deserialize<TClass>(ref reader, options);

            public override void Write(Utf8JsonWriter writer, TInterface value, JsonSerializerOptions options)
                => JsonSerializer.Serialize(writer, (TClass)value, options);
        }
    }

    /// <summary>
    /// An SLD product, read the same way as a ULD product.
    /// </summary>
    public class SldProduct : UldProduct, ISldProduct
    {
    }

    public class UldDataItem : IUldDataItem
    {
        public IList<IUldLightEmittingObject> LightEmittingObjs { get; set; } = new List<IUldLightEmittingObject>();
        public double[] Size { get; set; } = new double[3];
    }

    public class UldLightEmittingObject : IUldLightEmittingObject
    {
        public IUldPhotometricObject PhotometricObject { get; set; }
        public bool IsEmergency { get; set; }
        public double Flux { get; set; }
        public double Wattage { get; set; }
    }

    public class UldPhotometricObject : IUldPhotometricObject
    {
        public string Url { get; set; }
        public double[] CAngles { get; set; }
        public double[] GammaAngles { get; set; }
        public double[][] Intensities { get; set; }
        public double LightOutputRatio { get; set; }
    }
}
