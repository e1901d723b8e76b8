/*
 * Tests of the data-sheet builder, which runs against a fresh SQLite database per call and records
 * logged errors in memory. Each test gets a temporary folder. Creator builds the database and the
 * builder, ArticleWithLamps builds an article whose ID matches the database rows, and the tests
 * then check either the finished PDF page or the intermediate PdfArticle. Dispose has to release
 * pooled connections before it can delete the folder that holds the database files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Landeno.Data.OleDatabases;
using Landeno.Infrastructure.Logging;
using Microsoft.Data.Sqlite;
using PdfDocument.Model;
using PdfDocument.StructureArticle;
using SkiaSharp;
using Structure;
using Xunit;
using File = System.IO.File;

namespace Program.Tests
{
    public class PdfCreatorTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, and Dispose deletes the folder with everything
        /// inside it.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("pdf").FullName;
        /// <summary>
        /// Shared by every creator built in a test, so error counts add up across several Creator
        /// calls in one test.
        /// </summary>
        private readonly RecordingLogger _logger = new RecordingLogger();

        public void Dispose()
        {
            // Microsoft.Data.Sqlite keeps pooled connections and their files open after Dispose,
            // and the recursive delete can fail while a file is still held.
            SqliteConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Keeps only the message text. Both exception overloads store the message argument, and
        /// the last one stores the exception's own Message.
        /// </summary>
        private class RecordingLogger : ILogger
        {
            public List<string> Errors { get; } = new List<string>();

            public void Error(string message) => Errors.Add(message);

            public void Error(Exception exception, string message) => Errors.Add(message);

            public void Error(Exception exception) => Errors.Add(exception.Message);
        }

        /// <summary>
        /// A database from the shipped schema with the given attribute values (length 1, width 2,
        /// height 3, diameter 4) of article 7, and mounting type 5 named "Recessed" in 1033.
        /// </summary>
        private PdfCreator Creator(params (int attribute, double value)[] values)
        {
            // A random file name per call lets one test build several databases with different
            // attribute rows in the same folder.
            var path = Path.Combine(_folder, Path.GetRandomFileName() + ".sqlite");
            using (var connection = new SqliteConnection("Data Source=" + path))
            {
                connection.Open();
                var command = connection.CreateCommand();
                // The schema script comes from the test output directory and runs as one batch
                // together with the inserts. Every attribute row is written for article 7, which
                // matches the ID that ArticleWithLamps and the JSON article use.
                command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")) +
                                      "INSERT INTO LS_MountingType VALUES (5, 1, 1033, 'Recessed');" +
                                      string.Concat(values.Select(v => $"INSERT INTO LS_AttributeValues VALUES (7, {v.attribute}, {v.value});"));
                command.ExecuteNonQuery();
            }

            // The manufacturer name "Acme" is what CreatePdf_WritesTheDataSheetOfAnArticleFromJson
            // looks for in the page text.
            return new PdfCreator(new DBA(path), new PdfManufacturerInfo { Name = "Acme" }, _logger);
        }

        /// <summary>
        /// Builds a single LanguageDependentInformation of one type. Duplicate lcids would make
        /// ToDictionary throw.
        /// </summary>
        private static List<LanguageDependentInformation> Texts(string type, params (int lcid, string text)[] texts) => new List<LanguageDependentInformation>
        {
            new LanguageDependentInformation { Type = type, Contents = texts.ToDictionary(t => t.lcid, t => t.text) }
        };

        /// <summary>
        /// Picture holds one byte and the two groups have subtypes 2 and 3. There is one data item
        /// per given Leo size, and count equipments each with NoLamps 2, 12.5 W and one lamp named
        /// "LED" in language 0 with 1000.4 lm and "3000k".
        /// </summary>
        private static Article ArticleWithLamps(int count, params Vector3D[] leoSizes) => new Article
        {
            ID = 7,
            Picture = new Structure.File { BinaryContent = new byte[] { 1 } },
            Groups = new List<Node> { new Node { NodeSubType = 2 }, new Node { NodeSubType = 3 } },
            DataItems = leoSizes.Select(s => new DataItem { Leos = new List<Leo> { new Leo { Size = s } } }).ToList(),
            Equipments = Enumerable.Range(0, count).Select(_ => new Equipment
            {
                NoLamps = 2, TotalLoad = 12.5,
                Lamps = new List<Lamp> { new Lamp { LangDepInfos = Texts("NAM", (0, "LED")), LampData = new LampData { Flux = 1000.4, ColorTemperature = "3000k" } } }
            }).ToList()
        };

        [Fact]
        public void CreatePdf_WritesTheDataSheetOfAnArticleFromJson()
        {
            // A 4 x 4 PNG serves as the product picture. The page is expected to carry two images
            // in total.
            using var bitmap = new SKBitmap(4, 4);
            var picture = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100).ToArray();
            var ldt = File.ReadAllBytes(TestFiles.WriteLdt(_folder));
            // The Contents key "1033" arrives as a string in JSON. MountingType 5 matches the row
            // inserted by Creator, which is why "Recessed" is expected.
            var json = $@"{{""ID"": 7, ""LangDepInfos"": [{{""Type"": ""NAM"", ""Contents"": {{""1033"": ""Spot 12""}}}}],
                ""MountingNode"": {{""MountingType"": 5, ""LandenoDefined"": true}},
                ""Groups"": [{{""NodeSubType"": 2}}, {{""NodeSubType"": 3}}],
                ""Picture"": {{""FileName"": ""spot.png"", ""BinaryContent"": ""{Convert.ToBase64String(picture)}""}},
                ""DataItems"": [{{""Leos"": [{{""Photometry"": {{""FileName"": ""spot.ldt"", ""BinaryContent"": ""{Convert.ToBase64String(ldt)}""}}}}]}}]}}";
            var path = Path.Combine(_folder, "sheet.pdf");

            // Height 0.3 and diameter 0.12 give "120 x 120 x 300 mm": the diameter fills the first
            // two places and the height the third, in millimetres.
            Creator((3, 0.3), (4, 0.12)).CreatePdf(JsonSerializer.Deserialize<Article>(json), 1033, path);

            using var pdf = UglyToad.PdfPig.PdfDocument.Open(path);
            var page = Assert.Single(pdf.GetPages());
            var text = string.Join(" ", page.GetWords().Select(w => w.Text));
            Assert.Contains("Acme", text);
            Assert.Contains("Spot 12", text);
            Assert.Contains("Recessed", text);
            Assert.Contains("120 x 120 x 300 mm", text);
            Assert.Equal(2, page.GetImages().Count());
            Assert.Empty(_logger.Errors);
        }

        [Fact]
        public void Dimensions_ComeFromTheDatabase_ElseFromTheOnlyDataItemsLeo()
        {
            // When a diameter is present it takes the place of length and width. Diameter 0.1 and
            // height 0.08 give 100 x 100 x 80, and length 0.6 and width 0.3 are ignored.
            var cylinderOverBox = Creator((1, 0.6), (2, 0.3), (3, 0.08), (4, 0.1));
            Assert.Equal("100 x 100 x 80 mm", cylinderOverBox.CreatePdfArticle(ArticleWithLamps(0), 1033, false, false).Dimensions);
            var box = Creator((1, 0.6), (2, 0.3), (3, 0.08));
            Assert.Equal("600 x 300 x 80 mm", box.CreatePdfArticle(ArticleWithLamps(0), 1033, false, false).Dimensions);

            var none = Creator();
            var leoSize = new Vector3D { X = 0.2504, Y = 0.5, Z = 0.0004 };
            // With no database rows, the only data item's Leo is used in the order Y x X x Z,
            // without spaces. Y 0.5 gives 500, X 0.2504 gives 250, and Z 0.0004 is expected as 1.
            Assert.Equal("500x250x1 mm", none.CreatePdfArticle(ArticleWithLamps(0, leoSize), 1033, false, false).Dimensions);
            // Two data items mean there is no single Leo, so the dimensions stay empty.
            Assert.Equal(string.Empty, none.CreatePdfArticle(ArticleWithLamps(0, leoSize, leoSize), 1033, false, false).Dimensions);
        }

        [Fact]
        public void Texts_FallBackToLanguage0()
        {
            var article = ArticleWithLamps(0);
            // The 1033 name is only a space, so the name falls back to language 0 ("Spot"). The
            // number has real 1033 text, so "S-1" wins over "S-0".
            article.LangDepInfos = Texts("NAM", (0, "Spot"), (1033, " "));
            article.LangDepInfos.AddRange(Texts("NUM", (0, "S-0"), (1033, "S-1")));

            var pdfArticle = Creator().CreatePdfArticle(article, 1033, false, false);
            Assert.Equal(("Spot", "S-1"), (pdfArticle.Name, pdfArticle.Number));
        }

        [Fact]
        public void Equipment_TakesOneRowEachForMoreThanFive_TenAtMost()
        {
            var few = Creator().CreatePdfArticle(ArticleWithLamps(5), 1033, false, false).Equipment;
            Assert.Equal(5, few.Count);
            // Up to five equipments each keep a name "2x LED" built from NoLamps. Their technical
            // info has one value per line: 12.5 W, a flux of 1000.4 with 2 lamps shown as 2000lm,
            // and the colour temperature upper-cased to 3000K.
            Assert.Equal(("2x LED", "12.5W \r\n2000lm \r\n3000K"), (few[0].Name, few[0].TechnicalInfo));

            var many = Creator().CreatePdfArticle(ArticleWithLamps(11), 1033, false, false).Equipment;
            Assert.Equal(11, many.Count);
            // With eleven equipments the first ten put their values on one line separated by " |
            // ", and the eleventh row has no name.
            Assert.All(many.Take(10), e => Assert.Equal("12.5W | 2000lm | 3000K", e.TechnicalInfo));
            Assert.Null(many[10].Name);
        }

        [Fact]
        public void Font_IsTheSetOne_ElseChosenByLanguageAndText()
        {
            var creator = Creator();
            var article = ArticleWithLamps(1);
            // Language 1041 picks MS Mincho and 1033 picks Arial when no font is set.
            Assert.Equal("MS Mincho", creator.GetFont(1041, article));
            Assert.Equal("Arial", creator.GetFont(1033, article));
            // A CJK character in a lamp name switches the choice to SimSun even for language 1033.
            article.GetLamps().First().LangDepInfos = Texts("NAM", (0, "灯"));
            Assert.Equal("SimSun", creator.GetFont(1033, article));
            // A set Font overrides the choice for any language.
            creator.Font = "DejaVu Sans";
            Assert.Equal("DejaVu Sans", creator.GetFont(1041, article));
        }

        [Fact]
        public void FaultsInTheArticle_AreLogged_AndWhatWasFilledIsKept()
        {
            var article = ArticleWithLamps(1);
            // Only the subtype-3 group is left. With both flags true, Group1, Group2 and Equipment
            // all come back null, and the error names the article ID.
            article.Groups.RemoveAt(0);
            var pdfArticle = Creator().CreatePdfArticle(article, 1033, true, true);
            Assert.Equal((null, null, null), (pdfArticle.Group1, pdfArticle.Group2, pdfArticle.Equipment));
            Assert.Contains(_logger.Errors, e => e.StartsWith("Can't create PdfArticle for article 7."));
            var errors = _logger.Errors.Count;

            article = ArticleWithLamps(1);
            // A one-byte photometry file cannot be read. Ldc stays empty while the equipment is
            // still filled, and exactly one more error is logged.
            article.DataItems.Add(new DataItem { Leos = new List<Leo> { new Leo { Photometry = new Structure.File { FileName = "bad.ldt", BinaryContent = new byte[] { 65 } } } } });
            pdfArticle = Creator().CreatePdfArticle(article, 1033, true, true);
            Assert.Equal(string.Empty, pdfArticle.Ldc);
            Assert.Single(pdfArticle.Equipment);
            Assert.Equal(errors + 1, _logger.Errors.Count);
        }
    }
}
