/*
 * Turns an article's picture and photometry files into data for the PDF model. The picture's bytes
 * are base64 encoded as they are. The photometry file is parsed in memory, drawn as a 3000 by 3000
 * polar light distribution chart without a frame, saved as bitmap bytes and then base64 encoded.
 * Failures while parsing or drawing are logged and lead to null bytes, which become an empty
 * string.
 */
using System;
using System.Drawing;
using System.IO;
using Landeno.Infrastructure.Logging;
using Landeno.PhotometrySuite.Charts.DataInterface;
using Landeno.PhotometrySuite.Charts;
using Landeno.PhotometrySuite.Gfx.Factory;
using Landeno.PhotometrySuite.Core;
using Landeno.PhotometrySuite.Core.Public;
using Landeno.PhotometrySuite.Import;
using SkiaSharp;
using Structure;
using File = Structure.File;

namespace PdfDocument.StructureArticle
{
    internal class PictureRepository
    {
        private readonly ILogger _logger;

        public PictureRepository(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Gets an article image as base64 strings
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public string GetImageAsBase64String(File file)
        {
            // InsertLineBreaks breaks the base64 text into lines of 76 characters.
            return Convert.ToBase64String(file.BinaryContent, Base64FormattingOptions.InsertLineBreaks);
        }

        /// <summary>
        /// Gets an article ldc (polar chart) as base64 strings
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public string GetLdcAsBase64String(File file)
        {
            var polarLdc = GetPolarLdc(file);
            if (polarLdc == null)
            {
                return string.Empty;
            }

            return Convert.ToBase64String(polarLdc, Base64FormattingOptions.InsertLineBreaks);
        }

        /// <summary>
        /// Gets an article ldc (polar chart)
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public byte[] GetPolarLdc(Structure.File file)
        {
            try
            {
                // The whole binary content is wrapped in a memory stream, so parsing reads no file
                // from disk.
                using (var stream = new MemoryStream(file.BinaryContent))
                {
                    var photometryParser = Landeno.PhotometrySuite.Import.Module.CreatePhotometryParser(LorReturnMode.Computed);
                    var chartSettings = Landeno.PhotometrySuite.Charts.Module.ChartSettings.CreateForPolarLdc();
                    chartSettings.DrawFrame = false;
                    chartSettings.Dimensions = new CanvasSize(3000, 3000);
                    chartSettings.DoAutoscaleFontSizeAndLineThickness = true;
                    // Parsing happens inside this call, so parse errors are caught by the same
                    // handlers as drawing errors.
                    var polarLdcChart = Landeno.PhotometrySuite.Charts.Module.Charts.CreatePolarLdcChart(
                        photometryParser.Parse(stream, false), chartSettings);
                    return GfxFactory.SaveToByteArray((SKBitmap)polarLdcChart.Create(GfxFormat.Bitmap));
                }
            }
            catch (OverflowException ex)
            {
                _logger.Error(ex, string.Format("File {0} is not a valid photometry file.", file.FileName));
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            // Null tells GetLdcAsBase64String that no chart could be made.
            return null;
        }
    }
}
