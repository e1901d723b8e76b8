/*
 * Runs one of six commands picked by the first argument, each only with its exact argument count.
 * Any mismatch, or no arguments at all, prints the usage text and returns 1. Luminaire also
 * returns 1 when the file does not give a ULD product, and every other path returns 0. Exceptions
 * from reading, parsing or deserializing are not caught here, so they end the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Landeno.Data.OleDatabases;
using Landeno.Infrastructure.Logging;
using System.Text.Json;
using Landeno.PhotometrySuite.ChartsDataTable.Factory;
using Landeno.PlugIns.Backend.ArticleDetails;
using Landeno.PlugInComponents.Model;
using LuminaireDataTools.Impl;
using Landeno.Ralneren.UldExtensions;
using Landeno.Ralneren.UldExtensions.DataTypes;
using Landeno.Ralneren.UldExtensions.Product;
using PdfDocument.Model;
using PdfDocument.StructureArticle;
using UnifiedLuminaireDataTools.Abstract;

namespace Examples
{
    /// <summary>
    /// One short example per library; the first argument picks which.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no arguments the empty string falls through to the usage text.
            switch (args.Length > 0 ? args[0] : string.Empty)
            {
                case "datatable" when args.Length == 3:
                    return DataTable(args[1], args[2]);
                case "details" when args.Length == 2:
                    return Details(args[1]);
                case "luminaire" when args.Length == 2 || args.Length == 3:
                    return Luminaire(args[1], args.Length == 3 ? args[2] : null);
                case "send" when args.Length == 3 && (args[2] == "project" || args[2] == "database"):
                    return Send(args[1], args[2]);
                // Either the file alone or all three arguments; "uld a.uld x.json" with three
                // arguments shows the usage text.
                case "uld" when args.Length == 2 || args.Length == 4:
                    return Uld(args[1], args.Length == 4 ? args[2] : null, args.Length == 4 ? args[3] : null);
                case "pdf" when args.Length == 4 || args.Length == 5:
                    // The language id defaults to 1033 when it is omitted; a value that is not a
                    // number makes int.Parse throw.
                    return Pdf(args[1], args[2], args[3], args.Length == 5 ? int.Parse(args[4]) : 1033);
                default:
                    Console.Error.WriteLine("usage: datatable <series.json> <out.xlsx>\n" +
                                            "       details <article.json>\n" +
                                            "       luminaire <path-or-url> [out.uld]\n" +
                                            "       send <path> project|database\n" +
                                            "       uld <file> [<accessories.json> <out.uld>]\n" +
                                            "       pdf <article.json> <database.sqlite> <out.pdf> [langId]");
                    return 1;
            }
        }

        private static int DataTable(string seriesPath, string outPath)
        {
            // The JSON must be an object of objects of numbers, such as {"S1":{"0":1.5}}.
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

        private static int Luminaire(string pathOrUrl, string outPath)
        {
            // CreateFromFile also takes http(s) URLs. Anything that is not an IUldProduct,
            // including the null given for an unknown file type, ends here with 1. A missing local
            // file throws instead.
            if (!(UldCreator.DefaultInstance.CreateFromFile(pathOrUrl) is IUldProduct product))
            {
                Console.Error.WriteLine("Not a luminaire file: " + pathOrUrl);
                return 1;
            }

            Console.WriteLine("Manufacturer: " + product.Manufacturer);
            foreach (var dataItem in product.DataItems)
            {
                // The size is in metres as the enricher sets it, so a size of [1.2, 0.3, 0.05]
                // prints "1.2 x 0.3 x 0.05 m".
                Console.WriteLine("Data item, size " + string.Join(" x ", dataItem.Size) + " m");
                foreach (var leo in dataItem.LightEmittingObjs)
                {
                    // The Url part prints empty when the object has no photometric object.
                    Console.WriteLine($"  Light emitting object: {leo.Flux} lm, {leo.Wattage} W, Url {leo.PhotometricObject?.Url}");
                }
            }

            if (outPath != null)
            {
                // The product is saved as it was built and enriched from the source file.
                File.WriteAllBytes(outPath, product.SaveToArray());
                Console.WriteLine(Path.GetFullPath(outPath));
            }

            return 0;
        }

        private static int Send(string path, string target)
        {
            var creator = UldCreator.DefaultInstance;
            // A file that gives no ULD product is still sent, as null.
            var product = creator.CreateFromFile(path) as IUldProduct;
            // The status prints as its enum name, such as Sent. The exit code is 0 whatever the
            // status is.
            Console.WriteLine(target == "project" ? creator.SendToProject(product) : creator.SendToDatabase(product));
            return 0;
        }

        private static int Uld(string path, string accessoriesPath, string outPath)
        {
            var product = new FileInfo(path).ReadUld();
            if (accessoriesPath != null)
            {
                product.SaveAccessories(JsonSerializer.Deserialize<List<AccessoryCombination>>(File.ReadAllText(accessoriesPath)));
                // The file is written before the listing below, which therefore also shows the
                // accessories just saved.
                File.WriteAllBytes(outPath, ((IUldProduct)product).SaveToArray());
            }

            foreach (var item in product.GetDataItemsWithIndexes())
            {
                Console.WriteLine($"Data item {item.DataItemIndex}: level {item.HierarchyLevel}, parent {item.ParentDataItemIndex}");
            }

            Console.WriteLine($"Light emitting objects: {product.GetLeos().Count()}, without emergency: {product.GetLeos(false).Count()}");
            Console.WriteLine($"M4D: {product.IsM4DProduct()}, M3D: {product.IsM3DProduct()}");
            foreach (var model in product.GetModel3Ds())
            {
                Console.WriteLine(model);
            }

            var mountings = new[]
            {
                ("floor", product.IsFloorMounted()), ("wall", product.IsWallMounted()), ("ceiling", product.IsCeillingMounted()),
                ("pole", product.IsPoleMounted()), ("standing", product.IsStandingMounted()),
                ("working plane", product.IsWorkingPlaneMounted()), ("surface", product.IsSurfaceMounted())
            };
            // Only labels whose flag is true are joined. With none, the line ends after "Mounted:
            // ".
            Console.WriteLine("Mounted: " + string.Join(", ", mountings.Where(m => m.Item2).Select(m => m.Item1)));

            // Accessories are listed only when user property "Accessories" at index 0 gives a
            // non-null value.
            product.GetUserProperty("Accessories", 0, out _, out var accessories);
            if (accessories != null)
            {
                foreach (var accessory in product.ReadAccessories())
                {
                    Console.WriteLine($"Accessory {accessory.CombinationId}: {accessory.Name} {accessory.Number}");
                }
            }

            return 0;
        }

        private static int Pdf(string articlePath, string databasePath, string outPath, int langId)
        {
            // This deserializes the PDF structure's Article type, not the plugin model's Article
            // that Details reads.
            var article = JsonSerializer.Deserialize<Structure.Article>(File.ReadAllText(articlePath));
            // The standard error logger is handed in, so errors the creator logs go to standard
            // error.
            var creator = new PdfCreator(new DBA(databasePath), new PdfManufacturerInfo(), new StandardErrorLogger());
            creator.CreatePdf(article, langId, outPath);
            Console.WriteLine(Path.GetFullPath(outPath));
            return 0;
        }
    }
}
