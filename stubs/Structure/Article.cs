// Stands in for the Structure article model, which is not here: plain data that System.Text.Json
// can fill, and the Get… methods that the PDF data sheet reads, computed from that data.
using System.Collections.Generic;
using System.Linq;

namespace Structure
{
    public enum NodeSubType
    {
        SurfaceProtection = 1,
        GRP1 = 2,
        GRP2 = 3
    }

    /// <summary>
    /// Texts of one kind ("NAM" name, "NUM" number, "DES" description) by language id.
    /// </summary>
    public class LanguageDependentInformation
    {
        public string Type { get; set; }
        public Dictionary<int, string> Contents { get; set; } = new Dictionary<int, string>();

        /// <summary>
        /// The text in that language, null where there is none.
        /// </summary>
        public string GetContent(int lcid) => Contents.TryGetValue(lcid, out var content) ? content : null;
    }

    /// <summary>
    /// A node of the structure: a design category, a group, a lamp or an article.
    /// </summary>
    public class Node
    {
        public int NodeSubType { get; set; }
        public List<LanguageDependentInformation> LangDepInfos { get; set; } = new List<LanguageDependentInformation>();

        public string GetName(int lcid) => GetText("NAM", lcid);

        protected string GetText(string type, int lcid)
            => LangDepInfos.FirstOrDefault(l => l.Type == type)?.GetContent(lcid) ?? string.Empty;
    }

    public class Article : Node
    {
        public int ID { get; set; }
        public MountingNode MountingNode { get; set; } = new MountingNode();
        public List<Node> DesignCategories { get; set; } = new List<Node>();
        public List<Node> Groups { get; set; } = new List<Node>();
        public string IkRating { get; set; }
        public File Picture { get; set; }
        public List<DataItem> DataItems { get; set; } = new List<DataItem>();
        public List<Equipment> Equipments { get; set; } = new List<Equipment>();

        public string GetNumber(int lcid) => GetText("NUM", lcid);

        public string GetDescription(int lcid) => GetText("DES", lcid);

        public List<DataItem> GetDataItems() => DataItems;

        /// <summary>
        /// The photometry of the first light emitting object; null when there is none.
        /// </summary>
        public File GetDefaultPhotometry() => DataItems.SelectMany(d => d.Leos).FirstOrDefault()?.Photometry;

        /// <summary>
        /// The size of the first data item's first light emitting object; zero when there is none.
        /// </summary>
        public Vector3D GetFirstDataItemWithLeoDimensionsInMeter()
            => DataItems.FirstOrDefault(d => d.Leos.Any())?.Leos[0].Size ?? new Vector3D();

        /// <summary>
        /// Each lamp with the equipment that holds it, in equipment order.
        /// </summary>
        public List<EquipmentLamp> GetLampData()
            => Equipments.SelectMany(e => e.Lamps.Select(l => new EquipmentLamp { Lamp = l, Equip = e })).ToList();

        public IEnumerable<Lamp> GetLamps() => Equipments.SelectMany(e => e.Lamps);
    }

    public class MountingNode
    {
        public int MountingType { get; set; }
        public bool LandenoDefined { get; set; }
    }

    public class DataItem
    {
        public List<Leo> Leos { get; set; } = new List<Leo>();
    }

    public class Leo
    {
        /// <summary>
        /// Size in metres.
        /// </summary>
        public Vector3D Size { get; set; } = new Vector3D();
        public File Photometry { get; set; }
    }

    public class Vector3D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static Vector3D operator *(Vector3D vector, double factor)
            => new Vector3D { X = vector.X * factor, Y = vector.Y * factor, Z = vector.Z * factor };
    }

    public class Equipment
    {
        public int NoLamps { get; set; }

        /// <summary>
        /// Total load in watts.
        /// </summary>
        public double TotalLoad { get; set; }
        public List<Lamp> Lamps { get; set; } = new List<Lamp>();
    }

    public class Lamp : Node
    {
        public LampData LampData { get; set; } = new LampData();
    }

    public class LampData
    {
        public double Flux { get; set; }
        public string ColorTemperature { get; set; }
    }

    public class EquipmentLamp
    {
        public Lamp Lamp { get; set; }
        public Equipment Equip { get; set; }
    }

    public class File
    {
        public string FileName { get; set; }
        public byte[] BinaryContent { get; set; }
    }
}
