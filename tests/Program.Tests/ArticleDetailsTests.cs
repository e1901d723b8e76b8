/*
 * Checks how ArticleDetailsGenerator turns an Article into a dictionary of labelled display lines,
 * and checks a few of its helpers directly. FullArticle builds an article that fills every line.
 * Each test takes a fresh one, changes a few fields and checks that a line changes or drops out.
 * The expected strings fix units, rounding and separators, so a change to the generator's
 * formatting fails here.
 */
using System.Collections.Generic;
using System.Linq;
using Landeno.PlugInComponents.Model;
using Landeno.PlugIns.Backend.ArticleDetails;
using Xunit;

namespace Program.Tests
{
    public class ArticleDetailsTests
    {
        private readonly ArticleDetailsGenerator _generator = new ArticleDetailsGenerator();

        /// <summary>
        /// Wraps each string in a DesignCategoryValue, the list form that DCMountingPlace, DCShape
        /// and the other category fields take.
        /// </summary>
        private static List<DesignCategoryValue> Values(params string[] values) =>
            values.Select(v => new DesignCategoryValue { Value = v }).ToList();

        /// <summary>
        /// Keys each element by its position as text ("0", "1" and so on), so repeated names are
        /// allowed: Group("Indoor", "Indoor") gives two elements, yet the full-article test expects
        /// "Indoor" once.
        /// </summary>
        private static ArticleGroup Group(params string[] names) => new ArticleGroup
        {
            Elements = names.Select((n, i) => (n, i)).ToDictionary(e => e.i.ToString(), e => new GroupElement { Name = e.n })
        };

        /// <summary>
        /// Builds a new article on each call, so a test can change it freely. Sizes are in metres.
        /// The one lamp object sits in both Lamps and the only equipment (SortNo 0), so editing it
        /// edits both.
        /// </summary>
        private static Article FullArticle()
        {
            var lamp = new Lamp { DCLampType = "LED", Socket = "GU10", ColorIndex = 80, ColorTemperature = "3000" };
            return new Article
            {
                Groups = new Dictionary<string, ArticleGroup> { ["Group1"] = Group("Indoor", "Indoor"), ["Group2"] = Group("Spot") },
                DCMountingPlace = Values("Ceiling", "Wall"),
                MountingTypes = new List<ArticleMountingType> { new ArticleMountingType { MountingType = "Recessed" } },
                Diameter = 0.125, Height = 0.08,
                InstallationDiameter = 0.11, InstallationDepth = 0.09,
                Weight = 2.456,
                DCShape = Values("Round"),
                Tiltable = true, MaxTiltAngle = 30,
                DCAdjustability = Values("Rotatable"),
                TotalFlux = 1234.6, Flux = 1000, Power = 3,
                NominalVoltage = "230V",
                Lamps = new List<Lamp> { lamp },
                Equipments = new List<Equipment> { new Equipment { SortNo = 0, Lamps = new List<Lamp> { lamp } } },
                DCLightDistribution = Values("Direct"),
                DCControlable = Values("DALI"),
                DCProtection = Values("IP65"),
                IkRating = "IK08",
                LSLabel = Values("CE"),
                Leos = new List<Leo> { new Leo(), new Leo { IsEmergency = true } },
                EmergencyPowerSupply = new List<string> { "Battery" }
            };
        }

        [Fact]
        public void GetArticleDetails_GivesEveryLineOfAFullArticle()
        {
            // The last two arguments become the labels of the Group1 and Group2 lines.
            var details = _generator.GetArticleDetails(FullArticle(), "Group 1", "Group 2");

            // Worked numbers: 0.125 m and 0.08 m give 125x125x80 mm, and 2.456 kg rounds to 2.46
            // kg. TotalFlux 1234.6 rounds to 1235 lm. Efficacy is Flux over Power, 1000 / 3 =
            // 333.3 lm/W, not TotalFlux over Power. One normal Leo and one emergency Leo make
            // combined emergency lighting.
            Assert.Equal(new Dictionary<string, string>
            {
                ["Group 1"] = "Indoor",
                ["Group 2"] = "Spot",
                ["Mounting place"] = "Ceiling, Wall",
                ["Mounting type"] = "Recessed",
                ["Dimensions"] = "125x125x80 mm",
                ["Installation dimensions"] = "110x110x90 mm",
                ["Weight"] = "2.46 kg",
                ["Shape"] = "Round",
                ["Tiltable"] = "30°",
                ["Adjustability"] = "Rotatable",
                ["Luminous flux"] = "1235 lm",
                ["Power"] = "3 W",
                ["Luminous efficacy"] = "333.3 lm/W",
                ["Nominal voltage"] = "230 V",
                ["Colour rendering index"] = "80",
                ["Colour temperature"] = "3000 K",
                ["Lamp type"] = "LED",
                ["Socket"] = "GU10",
                ["Number of lamps"] = "1",
                ["Light distribution"] = "Direct",
                ["Controllability"] = "DALI",
                ["IP code"] = "IP65",
                ["IK impact protection rating"] = "IK08",
                ["Labelling"] = "CE",
                ["Emergency lighting"] = "Combined emergency lighting",
                ["Emergency power supply"] = "Battery"
            }, details);
        }

        [Fact]
        public void Dimensions_PreferCylinderThenBlockThenTheSizeOfTheOnlyDataItem()
        {
            // Length, width and height give a block, 600x300x80 mm, and the data-item size string
            // is left as the last fallback.
            var article = new Article { Height = 0.08, Length = 0.6, Width = 0.3, FirstDataItemWithLeoSizeInMillimeter = "1x2x3", NrDataItems = 1 };
            Assert.Equal("600x300x80 mm", _generator.GetDimensions(article));
            // A diameter wins over length and width: 0.1 m becomes 100x100, with the same height.
            article.Diameter = 0.1;
            Assert.Equal("100x100x80 mm", _generator.GetDimensions(article));
            // With no height, neither form applies, so the size string is used as given, but only
            // while there is exactly one data item.
            article.Height = 0;
            Assert.Equal("1x2x3 mm", _generator.GetDimensions(article));
            // With two data items the fallback is refused and the result is an empty string.
            article.NrDataItems = 2;
            Assert.Equal(string.Empty, _generator.GetDimensions(article));
        }

        [Fact]
        public void InstallationDimensions_RectangularWithoutADiameter_AndNoneWithoutDepth()
        {
            var article = FullArticle();
            article.InstallationDiameter = 0;
            article.InstallationLength = 0.2;
            article.InstallationWidth = 0.1;
            // Without an installation diameter, length and width take its place: 0.2 m and 0.1 m
            // with a depth of 0.09 m give 200x100x90 mm.
            Assert.Equal("200x100x90 mm", _generator.GetArticleDetails(article, "G1", "G2")["Installation dimensions"]);
            article.InstallationDepth = 0;
            // With no depth the whole line is left out of the dictionary rather than given an
            // empty value.
            Assert.DoesNotContain("Installation dimensions", _generator.GetArticleDetails(article, "G1", "G2").Keys);
        }

        [Fact]
        public void VoltageAndSafetyValues_AreNormalised()
        {
            var article = FullArticle();
            article.DCProtection = Values("ip 44");
            article.IkRating = "ik 10";
            article.NominalVoltage = "0V";
            var details = _generator.GetArticleDetails(article, "G1", "G2");

            // "ip 44" and "ik 10" are upper-cased and closed up.
            Assert.Equal(("IP44", "IK10"), (details["IP code"], details["IK impact protection rating"]));
            // A voltage of 0V drops the line.
            Assert.DoesNotContain("Nominal voltage", details.Keys);
            // CalculateEfficacy gives the bare number with one decimal and no unit.
            Assert.Equal("333.3", _generator.CalculateEfficacy(1000, 3));
        }

        [Fact]
        public void Socket_IsLeftOutOnlyForASingleLampWithoutSocket()
        {
            var article = FullArticle();
            // A single lamp whose socket is "No socket" leaves the line out.
            article.Lamps[0].Socket = "No socket";
            Assert.DoesNotContain("Socket", _generator.GetArticleDetails(article, "G1", "G2").Keys);

            article.Lamps.Add(new Lamp { DCLampType = "LED", Socket = "E27" });
            var details = _generator.GetArticleDetails(article, "G1", "G2");
            // With two lamps every socket is listed, "No socket" included. The lamp count follows
            // article.Lamps, since the equipment still holds one lamp.
            Assert.Equal("No socket, E27", details["Socket"]);
            Assert.Equal("2", details["Number of lamps"]);
        }

        [Fact]
        public void EmergencyLighting_IsOnlyCombinedOrNone()
        {
            var article = FullArticle();
            article.Leos.Clear();
            Assert.Equal("No emergency lighting", _generator.GetArticleDetails(article, "G1", "G2")["Emergency lighting"]);
            article.Leos.Add(new Leo { IsEmergency = true });
            // With no Leo the line reads "No emergency lighting"; with only emergency Leos it
            // reads "Emergency lighting only".
            Assert.Equal("Emergency lighting only", _generator.GetArticleDetails(article, "G1", "G2")["Emergency lighting"]);
        }

        [Fact]
        public void LampValues_ComeFromTheDefaultEquipment()
        {
            var article = FullArticle();
            // The inserted equipment comes first in the list but has SortNo 1, and the values
            // still come from the SortNo 0 equipment, so list position does not choose the
            // equipment.
            article.Equipments.Insert(0, new Equipment { SortNo = 1, Lamps = new List<Lamp> { new Lamp { ColorIndex = 90, ColorTemperature = "4000" } } });
            var details = _generator.GetArticleDetails(article, "G1", "G2");
            Assert.Equal(("80", "3000 K"), (details["Colour rendering index"], details["Colour temperature"]));

            article.Equipments[1].Lamps[0].ColorTemperature = "warm";
            // A colour temperature that is not a number, or that is negative, makes GetCct return
            // an empty string.
            Assert.Equal(string.Empty, _generator.GetCct(article));
            article.Equipments[1].Lamps[0].ColorTemperature = "-3000";
            Assert.Equal(string.Empty, _generator.GetCct(article));
        }
    }
}
