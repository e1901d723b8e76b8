using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Landeno.PhotometrySuite.ChartsDataTable.Factory;
using Landeno.PlugIns.Backend.ArticleDetails;
using Landeno.PlugInComponents.Model;

namespace Examples
{
    /// <summary>
    /// One short example per library; the first argument picks which.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : string.Empty)
            {
                case "datatable" when args.Length == 3:
                    return DataTable(args[1], args[2]);
                case "details" when args.Length == 2:
                    return Details(args[1]);
                default:
                    Console.Error.WriteLine("usage: datatable <series.json> <out.xlsx>\n" +
                                            "       details <article.json>");
                    return 1;
            }
        }

        private static int DataTable(string seriesPath, string outPath)
        {
            var series = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, double>>>(File.ReadAllText(seriesPath));
            var factory = new DataTableFactory(DataTableFormat.Xlsx);
            factory.SaveToFile(factory.CreateDataTable(series), outPath, true);
            Console.WriteLine(Path.GetFullPath(outPath));
            return 0;
        }

        private static int Details(string articlePath)
        {
            var article = JsonSerializer.Deserialize<Article>(File.ReadAllText(articlePath));
            foreach (var line in new ArticleDetailsGenerator().GetArticleDetails(article, "Group 1", "Group 2"))
            {
                Console.WriteLine($"{line.Key}: {line.Value}");
            }

            return 0;
        }
    }
}
