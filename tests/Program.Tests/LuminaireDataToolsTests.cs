/*
 * Tests UldCreator, which makes products from LDT files, saved .uld and .sld files, URLs and
 * bytes, fills existing objects from them, and sends products to a client folder. FileHelper's
 * path rules are checked directly. TestFiles.WriteLdt writes a spot LDT, and AssertFromSpotLdt
 * holds what a product read from it must contain. The send test sets the process-wide
 * RALNEREN_CLIENTS variable, so Dispose clears it and the class runs without parallel collections.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LuminaireDataTools.Abstracts;
using LuminaireDataTools.Impl;
using UnifiedLuminaireDataTools;
using UnifiedLuminaireDataTools.Abstract;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// xUnit otherwise runs collections in parallel, and the environment variable is shared by the
    /// whole process.
    /// </summary>
    [CollectionDefinition("RalnerenClients", DisableParallelization = true)]
    public class RalnerenClientsCollection
    {
    }

    [Collection("RalnerenClients")]
    public class LuminaireDataToolsTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("luminaire").FullName;
        private readonly UldCreator _creator = new UldCreator();

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RALNEREN_CLIENTS", null);
            _creator.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Expects manufacturer Acme, one 0.6 × 0.3 × 0.08 m data item, one normal Leo of 1000 lm
        /// and 12.5 W, and the fourth C angle's intensity row. The url argument lets one check
        /// cover both a path and a download.
        /// </summary>
        private static void AssertFromSpotLdt(IProduct created, string url)
        {
            var product = Assert.IsAssignableFrom<IUldProduct>(created);
            Assert.Equal("Acme", product.Manufacturer);
            var dataItem = Assert.Single(product.DataItems);
            Assert.Equal(new[] { 0.6, 0.3, 0.08 }, dataItem.Size);
            var leo = Assert.Single(dataItem.LightEmittingObjs);
            Assert.Equal((1000, 12.5, false), (leo.Flux, leo.Wattage, leo.IsEmergency));
            Assert.Equal(url, leo.PhotometricObject.Url);
            Assert.Equal(new double[] { 100, 60, 20 }, leo.PhotometricObject.Intensities[3]);
        }

        [Fact]
        public void CreateFromFile_BuildsAProductFromLdt_AndLoadsUldWhole()
        {
            var ldt = TestFiles.WriteLdt(_folder);
            var product = (IUldProduct)_creator.CreateFromFile(ldt);
            AssertFromSpotLdt(product, ldt);

            var uld = Path.Combine(_folder, "spot.uld");
            File.WriteAllBytes(uld, product.SaveToArray());
            // The reloaded .uld keeps the LDT path as its Url, since the Url is saved with the
            // product.
            AssertFromSpotLdt(_creator.CreateFromFile(uld), ldt);
            File.Copy(uld, Path.Combine(_folder, "spot.sld"));
            Assert.IsType<SldProduct>(_creator.CreateFromFile(Path.Combine(_folder, "spot.sld")));

            File.WriteAllText(Path.Combine(_folder, "spot.txt"), "text");
            // An extension the creator does not read gives null, while a missing LDT throws.
            Assert.Null(_creator.CreateFromFile(Path.Combine(_folder, "spot.txt")));
            Assert.Throws<FileNotFoundException>(() => _creator.CreateFromFile(Path.Combine(_folder, "missing.ldt")));
        }

        [Fact]
        public async Task CreateFromUrl_DownloadsTheFile_AndRecordsTheUrl()
        {
            var port = FreePort();
            var url = $"http://127.0.0.1:{port}/files/spot.ldt";
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // GetContext blocks until the request comes, so the one-shot server runs on its own
            // task.
            var served = Task.Run(() =>
            {
                var context = listener.GetContext();
                var bytes = File.ReadAllBytes(TestFiles.WriteLdt(_folder));
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            });

            AssertFromSpotLdt(_creator.CreateFromFile(url), url);
            // Awaiting surfaces any server error; WaitAsync throws TimeoutException after 10
            // seconds.
            await served.WaitAsync(TimeSpan.FromSeconds(10));
        }

        private static int FreePort()
        {
            // Binding port 0 lets the system pick a free port, which is then read and released.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void PathAndUrlRules_RouteEachKindOfString()
        {
            var helper = new FileHelper(new Landeno.PhotometrySuite.Core.Public.PhotometrySuiteFactory(), new ProductFactory());
            Assert.True(helper.TryGetLocalPath("file:///tmp/a.ldt", out var fromUri) && fromUri == "/tmp/a.ldt");
            Assert.True(helper.TryGetLocalPath("a.ldt", out var relative) && relative == Path.GetFullPath("a.ldt"));
            Assert.False(helper.TryGetLocalPath("https://example.test/a.ldt", out _));
            Assert.True(helper.TryGetUrl("https://example.test/a.ldt", out _));
            Assert.False(helper.TryGetUrl("/tmp/a.ldt", out _));
            // An FTP address makes CreateFromUrl throw, while CreateFromFile gives null for it.
            Assert.Throws<ArgumentException>(() => _creator.CreateFromUrl("ftp://example.test/a.ldt"));
            Assert.Null(_creator.CreateFromFile("ftp://example.test/a.ldt"));
        }

        [Fact]
        public void EmptyAndBinaryProducts_ReadOnlySavedProducts()
        {
            var empty = _creator.CreateEmptyUld();
            Assert.Equal((UldCreatorFlag.DirectCall, 0), (empty.CreatorFlag, empty.DataItems.Count));

            var saved = ((IUldProduct)_creator.CreateFromFile(TestFiles.WriteLdt(_folder))).SaveToArray();
            Assert.True(_creator.TryCreateUldFromBinary(saved, out var product));
            // The saved bytes still hold the path of spot.ldt.
            AssertFromSpotLdt(product, Path.Combine(_folder, "spot.ldt"));
            // Bytes that are not a saved product give false and a null product.
            Assert.False(_creator.TryCreateUldFromBinary(Encoding.UTF8.GetBytes("Acme\n1"), out product));
            Assert.Null(product);
        }

        [Fact]
        public void Enrich_FillsEachKindOfObject_AndRefusesAUld()
        {
            var ldt = TestFiles.WriteLdt(_folder);
            var product = _creator.CreateEmptyUld();
            Assert.True(_creator.TryEnrichProduct(product, ldt));
            AssertFromSpotLdt(product, ldt);
            // A second enrichment, this time from bytes, adds a data item instead of replacing the
            // first.
            Assert.True(_creator.TryEnrichProduct(product, File.ReadAllBytes(ldt)));
            Assert.Equal(2, product.DataItems.Count);

            var dataItem = new UldDataItem();
            var leo = new UldLightEmittingObject { PhotometricObject = new UldPhotometricObject() };
            var photometricObject = new UldPhotometricObject();
            Assert.True(_creator.TryEnrichDataItem(dataItem, ldt));
            Assert.True(_creator.TryEnrichLightEmittingObj(leo, ldt));
            Assert.True(_creator.TryEnrichPhotometricObj(photometricObject, File.ReadAllBytes(ldt)));
            Assert.Equal(0.3, dataItem.Size[1]);
            Assert.Equal((1000, ldt, 4), (leo.Flux, leo.PhotometricObject.Url, leo.PhotometricObject.Intensities.Length));
            // Filled from bytes, the object gets no Url but the same light output ratio as one
            // filled from the path.
            Assert.Null(photometricObject.Url);
            Assert.Equal(product.DataItems[0].LightEmittingObjs[0].PhotometricObject.LightOutputRatio, photometricObject.LightOutputRatio);

            var uld = Path.Combine(_folder, "spot.uld");
            File.WriteAllBytes(uld, product.SaveToArray());
            // A saved .uld is refused at each level, whether it is given as a path or as bytes.
            Assert.False(_creator.TryEnrichPhotometricObj(photometricObject, uld));
            Assert.False(_creator.TryEnrichLightEmittingObj(leo, File.ReadAllBytes(uld)));
            Assert.False(_creator.TryEnrichDataItem(dataItem, uld));
        }

        [Fact]
        public void Send_NeedsARunningClientThatOffersTheManufacturersUlds()
        {
            var product = (IUldProduct)_creator.CreateFromFile(TestFiles.WriteLdt(_folder));
            Assert.Equal(DispatchStatus.NoProduct, _creator.SendToProject(null));
            // Without the variable, this product is invalid, while an empty product flagged
            // FromJson gets RalnerenNotRunning.
            Assert.Equal(DispatchStatus.InvalidProduct, _creator.SendToProject(product));
            var fromJson = _creator.CreateEmptyUld();
            fromJson.CreatorFlag = UldCreatorFlag.FromJson;
            Assert.Equal(DispatchStatus.RalnerenNotRunning, _creator.SendToProject(fromJson));

            var client = Directory.CreateDirectory(Path.Combine(_folder, "clients", "client1")).FullName;
            Environment.SetEnvironmentVariable("RALNEREN_CLIENTS", Path.GetDirectoryName(client));
            File.WriteAllText(Path.Combine(client, "manufacturers.txt"), "Other;OfferULD\n");
            // Here Acme must share the OfferULD line: a line without Acme, or Acme on a line of
            // its own, still gives InvalidProduct.
            Assert.Equal(DispatchStatus.InvalidProduct, _creator.SendToProject(product));
            File.WriteAllText(Path.Combine(client, "manufacturers.txt"), "Acme\nOther;OfferULD\n");
            Assert.Equal(DispatchStatus.InvalidProduct, _creator.SendToDatabase(product));
            File.WriteAllText(Path.Combine(client, "manufacturers.txt"), "Acme;Other;OfferULD\n");

            Assert.Equal(DispatchStatus.Sent, _creator.SendToProject(product));
            Assert.Equal(DispatchStatus.Sent, _creator.SendToDatabase(product));
            // Each send writes the product's SaveToArray bytes as 1.uld in the client's Project or
            // UserDatabase folder.
            Assert.Equal(product.SaveToArray(), File.ReadAllBytes(Path.Combine(client, "Project", "1.uld")));
            Assert.True(File.Exists(Path.Combine(client, "UserDatabase", "1.uld")));
        }
    }
}
