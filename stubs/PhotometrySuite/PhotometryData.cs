// Stands in for the photometry suite's data model, which is not here: the photometry read from
// one file, with its intensities spread over every C plane by the file's symmetry.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Landeno.PhotometrySuite.Core
{
    public enum LorReturnMode
    {
        /// <summary>
        /// The light output ratio is worked out from the intensities, not taken from the file.
        /// </summary>
        Computed
    }
}

namespace Landeno.PhotometrySuite.Core.Public
{
    using Landeno.PhotometrySuite.Core;
    using Landeno.PhotometrySuite.Import;

    public interface IPhotometryData
    {
        string Company { get; }

        /// <summary>
        /// Luminaire length or diameter, width (0 when round) and height in millimetres.
        /// </summary>
        double Length { get; }
        double Width { get; }
        double Height { get; }

        IReadOnlyList<LampSet> LampSets { get; }
        double[] CAngles { get; }
        double[] GammaAngles { get; }

        /// <summary>
        /// Intensities in cd/klm for every C angle, the file's symmetry applied.
        /// </summary>
        double[][] Intensities { get; }

        /// <summary>
        /// Light output ratio in percent.
        /// </summary>
        double LightOutputRatio { get; }

        /// <summary>
        /// The intensity in cd/klm in any direction, interpolated between the nearest angles.
        /// </summary>
        double GetIntensity(double cAngle, double gammaAngle);
    }

    /// <summary>
    /// One set of lamps: their total flux in lumens and their wattage.
    /// </summary>
    public class LampSet
    {
        public double Flux { get; set; }
        public double Wattage { get; set; }
    }

    /// <summary>
    /// Hands out the suite's photometry parser.
    /// </summary>
    public class PhotometrySuiteFactory
    {
        public PhotometryParser CreatePhotometryParser(LorReturnMode lorReturnMode) => Module.CreatePhotometryParser(lorReturnMode);
    }

    internal class PhotometryData : IPhotometryData
    {
        public string Company { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public IReadOnlyList<LampSet> LampSets { get; set; }
        public double[] CAngles { get; set; }
        public double[] GammaAngles { get; set; }
        public double[][] Intensities { get; set; }
        public double LightOutputRatio { get; set; }

        public double GetIntensity(double cAngle, double gammaAngle)
        {
            cAngle = ((cAngle % 360) + 360) % 360;
            var (lower, upper, weight) = Bracket(CAngles, cAngle, true);
            return Interpolate(Intensities[lower], gammaAngle) * (1 - weight) + Interpolate(Intensities[upper], gammaAngle) * weight;
        }

        /// <summary>
        /// Flux per 1000 lm of lamp flux, integrated over the sphere, as a percentage.
        /// </summary>
        internal double ComputeLightOutputRatio()
        {
            var gamma = GammaAngles.Select(g => g * Math.PI / 180).ToArray();
            var planeFlux = Intensities.Select(row => Enumerable.Range(1, gamma.Length - 1).Sum(i =>
                (row[i - 1] * Math.Sin(gamma[i - 1]) + row[i] * Math.Sin(gamma[i])) / 2 * (gamma[i] - gamma[i - 1])));
            return 2 * Math.PI * planeFlux.Average() / 1000 * 100;
        }

        private double Interpolate(double[] row, double gammaAngle)
        {
            var (lower, upper, weight) = Bracket(GammaAngles, gammaAngle, false);
            return row[lower] * (1 - weight) + row[upper] * weight;
        }

        /// <summary>
        /// The indexes of the angles either side of the given one and its weight towards the
        /// upper; around the circle past the last C angle when wrapping.
        /// </summary>
        private static (int, int, double) Bracket(double[] angles, double angle, bool wrap)
        {
            var upper = Array.FindIndex(angles, a => a >= angle);
            if (upper == 0 || angles.Length == 1 || (upper < 0 && !wrap))
            {
                var index = upper == 0 || angles.Length == 1 ? 0 : angles.Length - 1;
                return (index, index, 0);
            }

            var lower = upper < 0 ? angles.Length - 1 : upper - 1;
            var upperAngle = upper < 0 ? angles[0] + 360 : angles[upper];
            return (lower, upper < 0 ? 0 : upper, (angle - angles[lower]) / (upperAngle - angles[lower]));
        }
    }
}
