/*
 * Builds a PDF datasheet for a structure article by collecting its texts, dimensions, pictures,
 * photometric chart and equipment into a PdfArticle, then handing that to PdfDocument together
 * with the manufacturer info and a chosen font. Localized texts come from the requested language,
 * and empty values fall back to language 0. Dimensions come from numeric attribute values in the
 * database through DBA queries, or else from the article's single data item. The font is the Font
 * property if set; otherwise it depends on installed fonts, the language id and whether any
 * article, lamp or group text has characters above 255.
 */
using PdfDocument.Model;
using Landeno.PhotometrySuite.Charts;
using Landeno.PhotometrySuite.Charts.DataInterface;
using Landeno.PhotometrySuite.Gfx.Factory;
using Landeno.PhotometrySuite.Import;
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Linq;
using System.Data.OleDb;
using Landeno.PlugInComponents.Translations;
using Structure;
using Landeno.Data.OleDatabases;
using Landeno.Infrastructure.Logging;
using File = Structure.File;

namespace PdfDocument.StructureArticle
{
    public class PdfCreator
    {
        /// <summary>
        /// Built by the constructor and used for every CreatePdf call, so all PDFs from one creator
        /// share this document generator.
        /// </summary>
        private readonly PdfDocument _pdfDocument;
        private readonly PdfManufacturerInfo _pdfManufacturerInfo;
        /// <summary>
        /// Turns the article picture and default photometry file into base64 strings for the PDF
        /// model.
        /// </summary>
        private readonly PictureRepository _pictureRepository;
        /// <summary>
        /// Database access used for mounting type names and for the attribute queries behind the
        /// dimensions.
        /// </summary>
        private readonly DBA _dba;
        private readonly ILogger _logger;

        /// <summary>
        /// Font that should be used when generating the PDF
        /// </summary>
        public string Font { get; set; }

        /// <summary>
        /// Only DBA, manufacturer info and logger are injected; the PDF generator and picture
        /// repository are created here with the same logger.
        /// </summary>
        public PdfCreator(DBA dba, PdfManufacturerInfo pdfManufacturerInfo, ILogger logger)
        {
            _dba = dba;
            _pdfManufacturerInfo = pdfManufacturerInfo;
            _logger = logger;
            _pdfDocument = new PdfDocument(logger);
            _pictureRepository = new PictureRepository(logger);
        }

        public void CreatePdf(Article article, int langId, string pdfFilePath)
        {
            // Both group names are shown by default.
            CreatePdf(article, langId, pdfFilePath, true, true);
        }

        public void CreatePdf(Article article, int langId, string pdfFilePath, bool showGroup1, bool showGroup2)
        {
            // Errors while filling the model are logged inside CreatePdfArticle, so a partly
            // filled article can still reach the PDF.
            var pdfArticle = CreatePdfArticle(article, langId, showGroup1, showGroup2);

            var font = GetFont(langId, article);

            _pdfDocument.CreatePdfAndSaveToFile(pdfArticle, _pdfManufacturerInfo, pdfFilePath, font);
        }

        /// <summary>
        /// Any exception stops filling at that point and is only logged, so fields after the
        /// failing step stay unset; for example, if the article has no group of the requested
        /// subtype, First throws and Group1, Group2 or Equipment are left empty.
        /// </summary>
        internal PdfArticle CreatePdfArticle(Article article, int langId, bool showGroup1, bool showGroup2)
        {
            var pdfArticle = new PdfArticle();
            try
            {
                pdfArticle.Name = GetLdiName(() => article.GetName(langId), () => article.GetName(0));
                pdfArticle.Number = GetLdiName(() => article.GetNumber(langId), () => article.GetNumber(0));
                pdfArticle.Description = GetLdiName(() => article.GetDescription(langId), () => article.GetDescription(0));
                pdfArticle.MountigType = _dba.GetMountingTypeName(article.MountingNode.MountingType, article.MountingNode.LandenoDefined, langId, false);
                // Uses the first design category of the surface protection subtype, or an empty
                // string when there is none.
                pdfArticle.IP = article.DesignCategories.FirstOrDefault(dc => dc.NodeSubType == (int)NodeSubType.SurfaceProtection)?.GetName(langId) ?? string.Empty;
                pdfArticle.IK = article.IkRating;
                pdfArticle.Dimensions = GetDimensions(article);
                pdfArticle.ArticlePicture = _pictureRepository.GetImageAsBase64String(article.Picture);
                // An empty string here means the polar chart could not be rendered.
                pdfArticle.Ldc = _pictureRepository.GetLdcAsBase64String(article.GetDefaultPhotometry());


                if (showGroup1)
                {
                    var group1 = article.Groups.First(g => g.NodeSubType == (int)NodeSubType.GRP1);
                    pdfArticle.Group1 = GetLdiName(() => group1.GetName(langId), () => group1.GetName(0));
                }

                if (showGroup2)
                {
                    var group2 = article.Groups.First(g => g.NodeSubType == (int)NodeSubType.GRP2);
                    pdfArticle.Group2 = GetLdiName(() => group2.GetName(langId), () => group2.GetName(0));
                }

                pdfArticle.Equipment = GetEquipment(article, langId);
            }
            catch (Exception ex)
            {
                _logger.Error($"Can't create PdfArticle for article {article.ID}. {ex.Message}");
            }

            return pdfArticle;
        }

        /// <summary>
        /// Gets the dimensions string
        /// </summary>
        /// <param name="article"></param>
        /// <returns></returns>
        private string GetDimensions(Article article)
        {
            // Each value is the attribute's SingleValue in meters, or 0 when the attribute or its
            // value row does not exist.
            var length = GetNumericLumSearchInfo(article.ID, "4ff360bf30b2442ea7046b50ac672eb3");
            var width = GetNumericLumSearchInfo(article.ID, "f541a542d25944b695e494d970e1c7d9");
            var height = GetNumericLumSearchInfo(article.ID, "3e76e2c678d54090ad506d147a37df5e");
            var diameter = GetNumericLumSearchInfo(article.ID, "9e40b171b6f840afa4bb35c3de401aa3");

            // Both factors must be non-zero, with a positive product, for the cylinder form; for
            // example, height 0.05 and diameter 0.12 give "120 x 120 x 50" plus the millimeter
            // unit.
            var isCylinder = height * diameter > 0;

            // A box needs all three of length, width and height; if neither form applies, the data
            // item dimensions are tried instead.
            var hasDimensions = height * length * width > 0;

            if (isCylinder || hasDimensions)
            {
                return FormatDimensions(length, width, height, diameter, isCylinder);
            }

            return GetPreformatedDimensions(article);
        }

        /// <summary>
        /// Format dimensions string
        /// </summary>
        /// <param name="length">Length</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        /// <param name="diameter">Diameter</param>
        /// <param name="isCylinder">Specifies if lumiere is a cylinder</param>
        /// <returns>Formatted <see cref="string"/> for dimentions</returns>
        private string FormatDimensions(double length, double width, double height, double diameter, bool isCylinder)
        {
            string ret;

            if (isCylinder)
            {
                // Meters are scaled to millimeters, and the diameter stands in for both length and
                // width.
                ret = $"{diameter * 1000} x {diameter * 1000} x {height * 1000} {Translations.MillimeterUnit}";
            }
            else
            {
                ret = $"{length * 1000} x {width * 1000} x {height * 1000} {Translations.MillimeterUnit}";
            }

            return ret;
        }

        /// <summary>
        /// Get's the preformatted dimensions string
        /// </summary>
        /// <param name="article"></param>
        /// <returns></returns>
        private string GetPreformatedDimensions(Article article)
        {
            var preformatedDimensions = GetFirstDataItemWithLeoSizeInMilliMeter(article);

            var hasPreformatedDimensions = !string.IsNullOrWhiteSpace(preformatedDimensions);
            // The data item dimensions are used only when the article has exactly one data item;
            // otherwise the dimensions field is left empty.
            var hasDataItem = article.GetDataItems().Count == 1;

            if (hasDataItem && hasPreformatedDimensions)
            {
                return preformatedDimensions + " " + Translations.MillimeterUnit;
            }

            return string.Empty;
        }

        /// <summary>
        /// Get first dataitem with dimension in format; LxWxH
        /// </summary>
        /// <param name="article">Article</param>
        /// <returns>Dimension string in the format <see cref="string"/>: LxWxH</returns>
        private string GetFirstDataItemWithLeoSizeInMilliMeter(Article article)
        {
            // The first data item's dimensions are scaled from meters to millimeters component by
            // component.
            var leoSizeInMillimeter = article.GetFirstDataItemWithLeoDimensionsInMeter() * 1000;

            leoSizeInMillimeter.X = Math.Round(leoSizeInMillimeter.X);
            leoSizeInMillimeter.Y = Math.Round(leoSizeInMillimeter.Y);
            leoSizeInMillimeter.Z = Math.Round(leoSizeInMillimeter.Z);

            // Rounded values of zero or below become 1, so the string never holds a 0 or negative
            // size; for example, (0.6, 0.3, 0) meters gives (600, 300, 1).
            if (leoSizeInMillimeter.X <= 0)
            {
                leoSizeInMillimeter.X = 1;
            }

            if (leoSizeInMillimeter.Y <= 0)
            {
                leoSizeInMillimeter.Y = 1;
            }

            if (leoSizeInMillimeter.Z <= 0)
            {
                leoSizeInMillimeter.Z = 1;
            }

            // Y is written first, then X, then Z, so the example (600, 300, 1) becomes
            // "300x600x1".
            return $"{leoSizeInMillimeter.Y}x{leoSizeInMillimeter.X}x{leoSizeInMillimeter.Z}";
        }

        /// <summary>
        /// Takes two queries: one to resolve the replication id to an attribute id, then one to
        /// read the article's value for that attribute.
        /// </summary>
        private double GetNumericLumSearchInfo(int articleNodeId, string replicationId)
        {
            var attributeId = GetAttributeIdFromReplicationId(replicationId);
            // An attribute id of 0 means the replication id matched no attribute, and 0 is then
            // returned without a second query.
            if (attributeId != 0)
            {
                var sqlCommandText = "SELECT SingleValue FROM LS_AttributeValues WHERE ArticleNodeID = [ArticleNodeID:] AND AttributeID = [AttributeID:]";
                var parameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parameter.Add(new OleDatabaseCommandParameter("[ArticleNodeID:]", OleDbType.Integer, articleNodeId));
                parameter.Add(new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeId));
                var dataTable = _dba.ExecuteDBQuery(sqlCommandText, parameter, false);
                if (dataTable.Rows.Count > 0)
                {
                    // Only the first row is read, and invariant culture keeps the decimal
                    // separator independent of the machine's locale.
                    return Convert.ToDouble(dataTable.Rows[0][0], System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            return 0;
        }

        private int GetAttributeIdFromReplicationId(string replicationId)
        {
            var sqlCommandText = "SELECT AttributeID FROM LS_Attribute WHERE ReplicationID = [ReplicationID:]";
            var parameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameter.Add(new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarChar, replicationId));
            var dataTable = _dba.ExecuteDBQuery(sqlCommandText, parameter, false);

            if (dataTable.Rows.Count > 0)
            {
                return Convert.ToInt32(dataTable.Rows[0][0]);
            }

            // 0 is the not-found value that GetNumericLumSearchInfo checks for.
            return 0;
        }

        private List<PdfEquipment> GetEquipment(Article article, int langId)
        {
            var pdfEquipments = new List<PdfEquipment>();
            // At most ten equipment rows are written, one per lamp data entry.
            const int maxNumberOfEquipments = 10;

            var lampDatas = article.GetLampData();
            var lampCount = lampDatas.Count;

            foreach (var lampData in lampDatas)
            {
                if (pdfEquipments.Count == maxNumberOfEquipments)
                {
                    break;
                }

                var lamp = lampData.Lamp;
                var lampName = GetLdiName(() => lamp.GetName(langId), () => lamp.GetName(0));

                var pdfEquipment = new PdfEquipment();

                var equipment = lampData.Equip;
                pdfEquipment.Name = $"{equipment.NoLamps}x {lampName}";
                // Power is rounded to two decimals, and flux is rounded to whole lumens before it
                // is multiplied by the lamp count; for example, 2 lamps of 1200.4 lm give
                // "2400lm".
                var totalPowerInWatt = Math.Round(equipment.TotalLoad, 2);
                var lumUnitNominalLuminousFluxInLm = Math.Round(lamp.LampData.Flux);
                // More than five lamps switches to a one-line "W | lm | K" layout; five or fewer
                // put each value on its own line.
                if (lampCount > 5)
                {
                    pdfEquipment.TechnicalInfo =
                        $"{totalPowerInWatt}W | {equipment.NoLamps * lumUnitNominalLuminousFluxInLm}lm | {lamp.LampData.ColorTemperature.ToLower().Replace("k", "")}K";
                }
                else
                {
                    pdfEquipment.TechnicalInfo =
                        $"{totalPowerInWatt}W \r\n{equipment.NoLamps * lumUnitNominalLuminousFluxInLm}lm \r\n{ lamp.LampData.ColorTemperature.ToLower().Replace("k", "")}K";
                }

                pdfEquipments.Add(pdfEquipment);
            }

            // With more than ten lamps an empty entry follows the ten written rows, so the list
            // then has eleven items.
            if (lampCount > 10)
            {
                pdfEquipments.Add(new PdfEquipment());
            }

            return pdfEquipments;
        }

        /// <summary>
        /// Calls the fallback only when the first value is null, empty or whitespace; the
        /// fallback's result is returned as it is, even if it is empty too.
        /// </summary>
        private string GetLdiName(Func<string> value, Func<string> fallback)
        {
            var item = value.Invoke();

            if (string.IsNullOrWhiteSpace(item))
            {
                return fallback.Invoke();
            }

            return item;
        }

        internal string GetFont(int langId, Article article)
        {
            // An explicitly set Font overrides all detection below.
            if (!string.IsNullOrEmpty(Font))
            {
                return Font;
            }

            // Checks the installed font families, so the result depends on the machine where the
            // PDF is made.
            var isArialUnicodeMsAvailable = FontFamily.Families.Any(x => x.Name.Equals("Arial Unicode MS"));

            var font = "Arial";

            if (isArialUnicodeMsAvailable)
            {
                font = "Arial Unicode MS";
            }
            else
            {
                switch (langId)
                {
                    case 1041:
                        font = "MS Mincho";
                        break;
                    case 1028:
                    case 2052:
                        font = "Microsoft YaHei";
                        break;
                    case 1049:
                        font = "DejaVu Sans";
                        break;
                    case 1042:
                        font = "Batang";
                        break;
                    // Any other language keeps Arial unless an article, lamp or group text holds a
                    // character above 255.
                    default:
                        if (IsUnicode(langId, article))
                        {
                            font = "SimSun";
                        }

                        break;
                }
            }

            return font;
        }

        /// <summary>
        /// For specific unicode languages a fallback font has to be used in the pdf
        /// </summary>
        /// <param name="langId">Current language id</param>
        /// <param name="article">Checks given article</param>
        /// <returns>True if a fallback is needed</returns>
        private static bool IsUnicode(int langId, Article article)
        {
            // Article NAM
            if (LangDepInfosContainsUnicode(article.LangDepInfos, langId))
            {
                return true;
            }

            // Equipment NAM
            if (article.GetLamps().Any(lamp => LangDepInfosContainsUnicode(lamp.LangDepInfos, langId)))
            {
                return true;
            }

            // Group NAM
            if (article.Groups.Any(group => LangDepInfosContainsUnicode(group.LangDepInfos, langId)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks both the requested language and language 0 for each entry, because GetLdiName may
        /// fall back to the language 0 text when the requested one is empty.
        /// </summary>
        private static bool LangDepInfosContainsUnicode(IEnumerable<LanguageDependentInformation> langDepInfos, int lcid)
        {
            foreach (var langDepInfo in langDepInfos)
            {
                var langDepString = langDepInfo.GetContent(lcid);
                // A character code above 255 lies outside the Latin-1 range and makes the fallback
                // font necessary.
                if (langDepString != null && langDepString.Any(c => c > 255))
                {
                    return true;
                }

                langDepString = langDepInfo.GetContent(0);
                if (string.IsNullOrEmpty(langDepString))
                {
                    continue;
                }

                if (langDepString.Any(c => c > 255))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
