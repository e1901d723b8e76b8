// Stands in for the product classes of the unified luminaire data library, which is not here. A
// saved product (SaveToArray, a .uld or .sld file) is the JSON of its product tree.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Landeno.Ralneren.UnifiedLuminaireData;
using UnifiedLuminaireDataTools.Abstract;
using UnifiedLuminaireDataTools.Abstract.DataItem;
using UnifiedLuminaireDataTools.Abstract.LightEmittingObj;
using UnifiedLuminaireDataTools.Abstract.Photometry;
using UnifiedLuminaireDataTools.Abstract.Sld;

namespace UnifiedLuminaireDataTools
{
    public class UldProduct : IUldProduct, IProductDisp6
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
        public int MountingType { get; set; }
        public List<UserProperty> UserProperties { get; set; } = new List<UserProperty>();

        /// <summary>
        /// The product's own (M4D) model.
        /// </summary>
        public byte[] Model3D { get; set; }

        int IProductDisp6.NrDataItems => DataItems.Count;
        IReadOnlyList<object> IProductDisp6.DataItem => DataItems.ToList<object>();

        public int HasModel3D() => Model3D?.Length > 0 ? 1 : 0;

        public void AddUserProperty(string name, int index, string description, string value)
        {
            UserProperties.RemoveAll(p => p.Name == name && p.Index == index);
            UserProperties.Add(new UserProperty { Name = name, Index = index, Description = description, Value = value });
        }

        public void GetUserProperty(string name, int index, out string description, out string value)
        {
            var property = UserProperties.FirstOrDefault(p => p.Name == name && p.Index == index);
            description = property?.Description;
            value = property?.Value;
        }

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
            MountingType = loaded.MountingType;
            UserProperties = loaded.UserProperties;
            Model3D = loaded.Model3D;
            foreach (UldDataItem dataItem in DataItems)
            {
                dataItem.Product = this;
                dataItem.LinkChildren();
            }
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

    public class UserProperty
    {
        public string Name { get; set; }
        public int Index { get; set; }
        public string Description { get; set; }
        public string Value { get; set; }
    }

    public class UldDataItem : IUldDataItem, IDataItemDisp8
    {
        public IList<IUldLightEmittingObject> LightEmittingObjs { get; set; } = new List<IUldLightEmittingObject>();
        public double[] Size { get; set; } = new double[3];

        /// <summary>
        /// Its place in the product, 1 for the first.
        /// </summary>
        public int index { get; set; }

        public IList<IUldDataItem> DataItems { get; set; } = new List<IUldDataItem>();
        public byte[] Model3D { get; set; }
        public string Model3DFilename { get; set; }
        public string M3DName { get; set; }
        public double[] PositionM3D { get; set; } = new double[3];
        public double[] RotationM3D { get; set; } = new double[3];

        /// <summary>
        /// The product that holds this item directly; null for a child of another item.
        /// </summary>
        [JsonIgnore]
        public object Product { get; set; }

        [JsonIgnore]
        public object DataItemParent { get; set; }

        int IDataItemDisp8.IsProductChild => Product != null ? 1 : 0;
        int IDataItemDisp8.NrDataItems => DataItems.Count;
        IReadOnlyList<object> IDataItemDisp8.DataItem => DataItems.ToList<object>();
        int IDataItemDisp8.NrLightEmittingObj => LightEmittingObjs.Count(l => !l.IsEmergency);
        IReadOnlyList<object> IDataItemDisp8.LightEmittingObj => LightEmittingObjs.Where(l => !l.IsEmergency).ToList<object>();
        int IDataItemDisp8.NrEmergencyLightEmittingObj => LightEmittingObjs.Count(l => l.IsEmergency);
        IReadOnlyList<object> IDataItemDisp8.EmergencyLightEmittingObj => LightEmittingObjs.Where(l => l.IsEmergency).ToList<object>();

        object IDataItemDisp8.PositionM3D => PositionM3D.Cast<object>().ToArray();
        object IDataItemDisp8.RotationM3D => RotationM3D.Cast<object>().ToArray();
        object IDataItemDisp8.Size => Size.Cast<object>().ToArray();

        public int HasModel3D() => Model3D?.Length > 0 ? 1 : 0;

        public void SaveModel3D(string path) => File.WriteAllBytes(path, Model3D);

        /// <summary>
        /// Sets the parent links of the child items below this one, which a saved product lacks.
        /// </summary>
        internal void LinkChildren()
        {
            foreach (UldDataItem child in DataItems)
            {
                child.DataItemParent = this;
                child.LinkChildren();
            }
        }
    }

    public class UldLightEmittingObject : IUldLightEmittingObject, ILightEmittingObjDisp8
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
