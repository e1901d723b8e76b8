// Stands in for Landeno.PlugInComponents.Model.Article of the plug-in components library, which
// is not here: plain data holding only what ArticleDetailsGenerator reads. Lengths are in metres.
using System.Collections.Generic;

namespace Landeno.PlugInComponents.Model
{
    public class Article
    {
        public Dictionary<string, ArticleGroup> Groups { get; set; } = new Dictionary<string, ArticleGroup>();
        public List<DesignCategoryValue> DCMountingPlace { get; set; } = new List<DesignCategoryValue>();
        public List<DesignCategoryValue> DCShape { get; set; } = new List<DesignCategoryValue>();
        public List<DesignCategoryValue> DCAdjustability { get; set; } = new List<DesignCategoryValue>();
        public List<DesignCategoryValue> DCLightDistribution { get; set; } = new List<DesignCategoryValue>();
        public List<DesignCategoryValue> DCControlable { get; set; } = new List<DesignCategoryValue>();
        public List<DesignCategoryValue> DCProtection { get; set; } = new List<DesignCategoryValue>();
        public List<DesignCategoryValue> LSLabel { get; set; } = new List<DesignCategoryValue>();
        public List<ArticleMountingType> MountingTypes { get; set; } = new List<ArticleMountingType>();
        public double Weight { get; set; }
        public bool Tiltable { get; set; }
        public double MaxTiltAngle { get; set; }
        public double TotalFlux { get; set; }
        public double Power { get; set; }
        public double Flux { get; set; }
        public string NominalVoltage { get; set; }
        public List<Lamp> Lamps { get; set; } = new List<Lamp>();
        public List<Equipment> Equipments { get; set; } = new List<Equipment>();
        public List<Leo> Leos { get; set; } = new List<Leo>();
        public List<string> EmergencyPowerSupply { get; set; } = new List<string>();
        public string IkRating { get; set; }
        public double Height { get; set; }
        public double Diameter { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public string FirstDataItemWithLeoSizeInMillimeter { get; set; }
        public int NrDataItems { get; set; }
        public double InstallationDiameter { get; set; }
        public double InstallationDepth { get; set; }
        public double InstallationLength { get; set; }
        public double InstallationWidth { get; set; }
    }

    /// <summary>A group's elements, keyed by their id.</summary>
    public class ArticleGroup
    {
        public Dictionary<string, GroupElement> Elements { get; set; } = new Dictionary<string, GroupElement>();
    }

    public class GroupElement
    {
        public string Name { get; set; }
    }

    public class DesignCategoryValue
    {
        public string Value { get; set; }
    }

    public class ArticleMountingType
    {
        public string MountingType { get; set; }
    }

    public class Equipment
    {
        public int SortNo { get; set; }
        public List<Lamp> Lamps { get; set; } = new List<Lamp>();
    }

    public class Leo
    {
        public bool IsEmergency { get; set; }
    }

    public class Lamp
    {
        public string DCLampType { get; set; }
        public string Socket { get; set; }
        public int ColorIndex { get; set; }
        public string ColorTemperature { get; set; }
    }
}
