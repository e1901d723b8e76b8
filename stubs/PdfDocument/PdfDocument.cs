// Stands in for the PdfDocument library, which is not here: writes an article's one-page data
// sheet with SkiaSharp's PDF document.
using System;
using System.Collections.Generic;
using System.IO;
using Landeno.Infrastructure.Logging;
using PdfDocument.Model;
using SkiaSharp;

namespace PdfDocument.Model
{
    public class PdfArticle
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public string Description { get; set; }
        public string MountigType { get; set; }
        public string IP { get; set; }
        public string IK { get; set; }
        public string Dimensions { get; set; }

        /// <summary>
        /// Base64 text of the picture, as is Ldc of the light distribution chart.
        /// </summary>
        public string ArticlePicture { get; set; }
        public string Ldc { get; set; }
        public string Group1 { get; set; }
        public string Group2 { get; set; }
        public List<PdfEquipment> Equipment { get; set; }
    }

    public class PdfEquipment
    {
        public string Name { get; set; }
        public string TechnicalInfo { get; set; }
    }

    public class PdfManufacturerInfo
    {
        public string Name { get; set; }
    }
}

namespace PdfDocument
{
    public class PdfDocument
    {
        private const float Margin = 40;
        private readonly ILogger _logger;

        public PdfDocument(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// An A4 page in the named font: the manufacturer at the top, each filled field with a
        /// label, the two pictures, and the equipment lines.
        /// </summary>
        public void CreatePdfAndSaveToFile(PdfArticle pdfArticle, PdfManufacturerInfo manufacturerInfo, string path, string font)
        {
            using (var stream = File.Create(path))
            using (var document = SKDocument.CreatePdf(stream))
            using (var typeface = SKTypeface.FromFamilyName(font))
            using (var paint = new SKPaint { Color = SKColors.Black, IsAntialias = true })
            {
                var canvas = document.BeginPage(595, 842);
                var y = 50f;

                void Line(string text, float size)
                {
                    using (var skFont = new SKFont(typeface, size))
                    {
                        canvas.DrawText(text, Margin, y, skFont, paint);
                    }

                    y += size * 1.5f;
                }

                Line(manufacturerInfo?.Name ?? string.Empty, 18);
                var fields = new[]
                {
                    ("Name", pdfArticle.Name), ("Number", pdfArticle.Number), ("Description", pdfArticle.Description),
                    ("Mounting type", pdfArticle.MountigType), ("IP", pdfArticle.IP), ("IK", pdfArticle.IK),
                    ("Dimensions", pdfArticle.Dimensions), ("Group 1", pdfArticle.Group1), ("Group 2", pdfArticle.Group2)
                };
                foreach (var (label, value) in fields)
                {
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        Line(label + ": " + value, 11);
                    }
                }

                y += 10;
                DrawPicture(canvas, pdfArticle.ArticlePicture, new SKRect(Margin, y, 280, y + 240), "article picture");
                DrawPicture(canvas, pdfArticle.Ldc, new SKRect(315, y, 595 - Margin, y + 240), "light distribution chart");
                y += 260;

                foreach (var equipment in pdfArticle.Equipment ?? new List<PdfEquipment>())
                {
                    if (string.IsNullOrEmpty(equipment.Name))
                    {
                        continue;
                    }

                    Line(equipment.Name, 10);
                    foreach (var line in (equipment.TechnicalInfo ?? string.Empty).Split('\n'))
                    {
                        Line("    " + line.Trim(), 10);
                    }
                }

                document.EndPage();
                document.Close();
            }
        }

        /// <summary>
        /// Draws the picture fitted into the box; one that won't decode is logged and left out.
        /// </summary>
        private void DrawPicture(SKCanvas canvas, string base64, SKRect box, string what)
        {
            if (string.IsNullOrWhiteSpace(base64))
            {
                return;
            }

            try
            {
                using (var bitmap = SKBitmap.Decode(Convert.FromBase64String(base64)))
                {
                    if (bitmap == null)
                    {
                        _logger.Error($"The {what} is no image.");
                        return;
                    }

                    var scale = Math.Min(box.Width / bitmap.Width, box.Height / bitmap.Height);
                    canvas.DrawBitmap(bitmap, SKRect.Create(box.Left, box.Top, bitmap.Width * scale, bitmap.Height * scale));
                }
            }
            catch (FormatException ex)
            {
                _logger.Error(ex, $"The {what} is not base64 text.");
            }
        }
    }
}
