using System.IO;
using System.Linq;

namespace Program.Tests
{
    /// <summary>
    /// Writes the files that the tests read.
    /// </summary>
    internal static class TestFiles
    {
        /// <summary>
        /// A EULUMDAT file by "Acme": 600 x 300 x 80 mm, one lamp set of 1000 lm and 12.5 W, C
        /// planes every 90 degrees, gamma 0, 45 and 90, symmetric about both planes (C0 and C90
        /// stored).
        /// </summary>
        public static string WriteLdt(string folder, string name = "spot.ldt")
        {
            var header = new[] { "Acme", "1", "4", "4", "90", "3", "45", "R1", "Spot", "S-1", name, "2026", "600", "300", "80" };
            var lines = header.Concat(Enumerable.Repeat("0", 6))
                .Concat(new[] { "100", "75,5", "1", "0", "1", "1", "LED", "1000", "3000", "80", "12,5" })
                .Concat(Enumerable.Repeat("0", 10))
                .Concat(new[] { "0", "90", "180", "270", "0", "45", "90", "100", "80", "40", "100", "60", "20" });
            var path = Path.Combine(folder, name);
            File.WriteAllLines(path, lines);
            return path;
        }
    }
}
