// Stands in for the photometry suite's import module, which is not here: a parser of EULUMDAT
// (.ldt) photometry files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Landeno.PhotometrySuite.Core;
using Landeno.PhotometrySuite.Core.Public;

namespace Landeno.PhotometrySuite.Import
{
    public static class Module
    {
        public static PhotometryParser CreatePhotometryParser(LorReturnMode lorReturnMode) => new PhotometryParser(lorReturnMode);
    }

    public class PhotometryParser
    {
        private readonly LorReturnMode _lorReturnMode;

        public PhotometryParser(LorReturnMode lorReturnMode)
        {
            _lorReturnMode = lorReturnMode;
        }

        /// <summary>
        /// Reads a EULUMDAT file. Throws FormatException, or IndexOutOfRangeException for a file
        /// cut short, when the text is not one.
        /// </summary>
        public IPhotometryData Parse(Stream stream, bool leaveOpen)
        {
            string[] lines;
            using (var reader = new StreamReader(stream, Encoding.Latin1, true, 4096, leaveOpen))
            {
                lines = reader.ReadToEnd().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            }

            var position = 0;
            string Text() => lines[position++].Trim();
            double Number() => double.Parse(Text().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
            double[] Numbers(int count) => Enumerable.Range(0, count).Select(_ => Number()).ToArray();

            var data = new PhotometryData { Company = Text() };
            Text();
            var symmetry = (int)Number();
            var planeCount = (int)Number();
            Number();
            var gammaCount = (int)Number();
            position += 6;
            data.Length = Number();
            data.Width = Number();
            data.Height = Number();
            position += 7;
            var fileLightOutputRatio = Number();
            position += 2;
            var lampSetCount = (int)Number();
            var lampSets = Enumerable.Range(0, lampSetCount).Select(_ => new LampSet()).ToList();
            position += 2 * lampSetCount;
            lampSets.ForEach(l => l.Flux = Number());
            position += 2 * lampSetCount;
            lampSets.ForEach(l => l.Wattage = Number());
            data.LampSets = lampSets;
            position += 10;
            data.CAngles = Numbers(planeCount);
            data.GammaAngles = Numbers(gammaCount);

            var storedPlanes = StoredPlanes(symmetry, planeCount);
            var stored = storedPlanes.ToDictionary(p => data.CAngles[p], _ => Numbers(gammaCount));
            data.Intensities = data.CAngles.Select(c => stored[Mirror(symmetry, c, data.CAngles[storedPlanes[0]])]).ToArray();
            data.LightOutputRatio = _lorReturnMode == LorReturnMode.Computed ? data.ComputeLightOutputRatio() : fileLightOutputRatio;

            return data;
        }

        /// <summary>
        /// The indexes of the C planes that the file holds intensities for.
        /// </summary>
        private static List<int> StoredPlanes(int symmetry, int planeCount)
        {
            switch (symmetry)
            {
                case 0: return Enumerable.Range(0, planeCount).ToList();
                case 1: return new List<int> { 0 };
                case 2: return Enumerable.Range(0, planeCount / 2 + 1).ToList();
                case 3: return Enumerable.Range(0, planeCount / 2 + 1).Select(i => (3 * planeCount / 4 + i) % planeCount).ToList();
                case 4: return Enumerable.Range(0, planeCount / 4 + 1).ToList();
                default: throw new FormatException("Unknown symmetry " + symmetry);
            }
        }

        /// <summary>
        /// The stored C angle whose intensities the given C angle shares.
        /// </summary>
        private static double Mirror(int symmetry, double cAngle, double firstStored)
        {
            switch (symmetry)
            {
                case 1: return firstStored;
                case 2: return cAngle > 180 ? 360 - cAngle : cAngle;
                case 3: return cAngle > 90 && cAngle < 270 ? (540 - cAngle) % 360 : cAngle;
                case 4:
                    var half = cAngle > 180 ? 360 - cAngle : cAngle;
                    return half > 90 ? 180 - half : half;
                default: return cAngle;
            }
        }
    }
}
