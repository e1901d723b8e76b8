// Stands in for the photometry suite's charts and graphics, which are not here: a polar light
// distribution chart drawn with SkiaSharp, and its PNG bytes.
using System;
using System.Linq;
using Landeno.PhotometrySuite.Charts.DataInterface;
using Landeno.PhotometrySuite.Core.Public;
using SkiaSharp;

namespace Landeno.PhotometrySuite.Charts
{
    public enum GfxFormat
    {
        Bitmap
    }
}

namespace Landeno.PhotometrySuite.Charts.DataInterface
{
    public class CanvasSize
    {
        public CanvasSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }
}

namespace Landeno.PhotometrySuite.Charts.Module
{
    public class ChartSettings
    {
        public bool DrawFrame { get; set; }
        public CanvasSize Dimensions { get; set; }

        /// <summary>
        /// Font size and line width grow with the canvas.
        /// </summary>
        public bool DoAutoscaleFontSizeAndLineThickness { get; set; }

        public static ChartSettings CreateForPolarLdc() => new ChartSettings { DrawFrame = true, Dimensions = new CanvasSize(500, 500) };
    }

    public static class Charts
    {
        public static PolarLdcChart CreatePolarLdcChart(IPhotometryData photometryData, ChartSettings settings) => new PolarLdcChart(photometryData, settings);
    }

    /// <summary>
    /// The C0-C180 and C90-C270 curves on a polar grid, gamma 0 pointing down, scaled to the
    /// largest intensity.
    /// </summary>
    public class PolarLdcChart
    {
        private const int BaseSize = 500;
        private readonly IPhotometryData _photometryData;
        private readonly ChartSettings _settings;

        public PolarLdcChart(IPhotometryData photometryData, ChartSettings settings)
        {
            _photometryData = photometryData;
            _settings = settings;
        }

        /// <summary>
        /// An SKBitmap of the settings' size.
        /// </summary>
        public object Create(GfxFormat format)
        {
            var width = _settings.Dimensions.Width;
            var height = _settings.Dimensions.Height;
            var scale = _settings.DoAutoscaleFontSizeAndLineThickness ? Math.Min(width, height) / (float)BaseSize : 1;
            var bitmap = new SKBitmap(width, height);
            using (var canvas = new SKCanvas(bitmap))
            using (var grid = new SKPaint { Color = SKColors.Gray, Style = SKPaintStyle.Stroke, StrokeWidth = scale, IsAntialias = true })
            using (var font = new SKFont(SKTypeface.Default, 12 * scale))
            using (var text = new SKPaint { Color = SKColors.Black, IsAntialias = true })
            {
                canvas.Clear(SKColors.White);
                if (_settings.DrawFrame)
                {
                    canvas.DrawRect(0, 0, width - 1, height - 1, grid);
                }

                var center = new SKPoint(width / 2f, height / 2f);
                var radius = Math.Min(width, height) / 2f * 0.9f;
                var maximum = _photometryData.Intensities.SelectMany(i => i).DefaultIfEmpty(0).Max();
                for (var ring = 1; ring <= 4; ring++)
                {
                    canvas.DrawCircle(center, radius * ring / 4, grid);
                    canvas.DrawText($"{maximum * ring / 4:0}", center.X + 2 * scale, center.Y + radius * ring / 4, font, text);
                }

                for (var angle = 0; angle < 360; angle += 30)
                {
                    canvas.DrawLine(center, Point(center, radius, angle, 1), grid);
                }

                canvas.DrawText("cd/klm", 4 * scale, height - 4 * scale, font, text);
                DrawCurve(canvas, center, radius / Math.Max(maximum, double.Epsilon), 0, SKColors.Red, scale);
                DrawCurve(canvas, center, radius / Math.Max(maximum, double.Epsilon), 90, SKColors.Blue, scale);
            }

            return bitmap;
        }

        /// <summary>
        /// One plane and its opposite as one line through gamma 0: the opposite to the left, the
        /// plane to the right.
        /// </summary>
        private void DrawCurve(SKCanvas canvas, SKPoint center, double pixelsPerUnit, double cAngle, SKColor color, float scale)
        {
            var gammas = _photometryData.GammaAngles;
            using (var path = new SKPath())
            using (var paint = new SKPaint { Color = color, Style = SKPaintStyle.Stroke, StrokeWidth = 2 * scale, IsAntialias = true })
            {
                for (var gamma = gammas.Last(); gamma >= gammas.First(); gamma--)
                {
                    AddPoint(path, Point(center, _photometryData.GetIntensity(cAngle + 180, gamma) * pixelsPerUnit, gamma, -1));
                }

                for (var gamma = gammas.First(); gamma <= gammas.Last(); gamma++)
                {
                    AddPoint(path, Point(center, _photometryData.GetIntensity(cAngle, gamma) * pixelsPerUnit, gamma, 1));
                }

                canvas.DrawPath(path, paint);
            }
        }

        private static void AddPoint(SKPath path, SKPoint point)
        {
            if (path.IsEmpty)
            {
                path.MoveTo(point);
            }
            else
            {
                path.LineTo(point);
            }
        }

        private static SKPoint Point(SKPoint center, double length, double gamma, int side)
        {
            var radians = gamma * Math.PI / 180;
            return new SKPoint(center.X + side * (float)(length * Math.Sin(radians)), center.Y + (float)(length * Math.Cos(radians)));
        }
    }
}

namespace Landeno.PhotometrySuite.Gfx.Factory
{
    public static class GfxFactory
    {
        public static byte[] SaveToByteArray(SKBitmap bitmap)
        {
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
            {
                return data.ToArray();
            }
        }
    }
}
