/*
 * Tests of the extension methods over unified luminaire data products. Most of them write a small
 * product with UldProduct.SaveToArray, read it back through FileInfo.ReadUld, and check what the
 * extensions report. The tests cover tree walks and counters, light emitting objects, 3D models,
 * accessories and mounting flags. ReadUld also accepts a plain EULUMDAT file, which the first test
 * uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Landeno.Ralneren.UldExtensions;
using Landeno.Ralneren.UldExtensions.DataItem;
using Landeno.Ralneren.UldExtensions.DataTypes;
using Landeno.Ralneren.UldExtensions.Leo;
using Landeno.Ralneren.UldExtensions.Product;
using Landeno.Ralneren.UnifiedLuminaireData;
using UnifiedLuminaireDataTools;
using UnifiedLuminaireDataTools.Abstract.DataItem;
using UnifiedLuminaireDataTools.Abstract.LightEmittingObj;
using Xunit;

namespace Program.Tests
{
    public class UldExtensionsTests : IDisposable
    {
        /// <summary>
        /// Contains the text "ACIS", which on its own is not enough for GetModelFileFormat to
        /// report SatVolume.
        /// </summary>
        private static readonly byte[] SatModel = Encoding.UTF8.GetBytes("RalneRen ACIS 700");
        private readonly string _folder = Directory.CreateTempSubdirectory("uld").FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// Every data item gets exactly one light emitting object, so Leo counts follow from the
        /// number of items.
        /// </summary>
        private static UldDataItem Item(int index, params UldDataItem[] children) => new UldDataItem
        {
            index = index,
            DataItems = children.ToList<IUldDataItem>(),
            LightEmittingObjs = new List<IUldLightEmittingObject> { new UldLightEmittingObject() }
        };

        /// <summary>
        /// A holds A1, which holds A1a; B follows A. A has a model and an emergency light emitting
        /// object.
        /// </summary>
        private IProductDisp6 ReadWrittenUld(int mountingType = 2, byte[] productModel = null)
        {
            // The tree is built with index fields 1 → 3 → 4 under A and 2 for B.
            var a = Item(1, Item(3, Item(4)));
            a.Model3D = SatModel;
            a.Model3DFilename = "a.sat";
            a.M3DName = "partA";
            a.PositionM3D = new[] { 1.0, 2, 3 };
            a.RotationM3D = new[] { 0, 0, 90.0 };
            a.Size = new[] { 0.6, 0.3, 0.08 };
            // A second, emergency Leo, so A owns two of the product's five.
            a.LightEmittingObjs.Add(new UldLightEmittingObject { IsEmergency = true });
            // A productModel makes the product an M4D product instead of an M3D one.
            var product = new UldProduct { MountingType = mountingType, Model3D = productModel, DataItems = { a, Item(2) } };
            var path = Path.Combine(_folder, "product.uld");
            File.WriteAllBytes(path, product.SaveToArray());
            return new FileInfo(path).ReadUld();
        }

        [Fact]
        public void ReadUld_ReadsPhotometryAndSavedProducts()
        {
            var fromLdt = new FileInfo(TestFiles.WriteLdt(_folder)).ReadUld();
            var dataItem = Assert.Single(fromLdt.GetDataItems());
            // An LDT file reads as a product with exactly one data item: index 1, IsProductChild 1
            // and a single Leo.
            Assert.Equal((1, 1, 1), (dataItem.index, dataItem.IsProductChild, dataItem.GetLeos().Count()));

            Assert.Equal(2, ReadWrittenUld().NrDataItems);
        }

        [Fact]
        public void DataItemTree_IsWalkedDepthFirstWithOneSharedCounter()
        {
            var product = ReadWrittenUld();
            // The walk is depth-first over the index fields. With false it returns only direct
            // children: the top-level items for the product, and only 3 for A.
            Assert.Equal(new[] { 1, 3, 4, 2 }, product.GetDataItems().Select(d => d.index));
            Assert.Equal(new[] { 1, 2 }, product.GetDataItems(false).Select(d => d.index));
            var a = product.GetDataItems().First();
            Assert.Equal(new[] { 3 }, a.GetDataItems(false).Select(d => d.index));

            // Tuples are (level, parent, counter). The counter runs 1 to 4 across the whole walk,
            // and a parent refers to that counter. B sits at level 0 with parent 0 and counter 4.
            Assert.Equal(new[] { (0, 0, 1), (1, 1, 2), (2, 2, 3), (0, 0, 4) },
                product.GetDataItemsWithIndexes().Select(d => (d.HierarchyLevel, d.ParentDataItemIndex, d.DataItemIndex)));
            // Even the deepest item (index 4) leads back to the same product instance.
            Assert.Same(product, a.GetDataItems().Last().GetParentProduct());
        }

        [Fact]
        public void GetLeos_IncludesEmergencyOnesUnlessExcluded()
        {
            var product = ReadWrittenUld();
            // The four items own four normal Leos plus A's emergency one, giving 5 and 4 with
            // emergencies excluded. A counts only its own two Leos and not its children's.
            Assert.Equal((5, 4), (product.GetLeos().Count(), product.GetLeos(false).Count()));
            var a = product.GetDataItems().First();
            Assert.Equal((2, 1), (a.GetLeos().Count(), a.GetLeos(false).Count()));
        }

        [Fact]
        public void Models_OfDataItems_MakeAnM3DProduct_UnlessTheProductHasItsOwn()
        {
            var product = ReadWrittenUld();
            Assert.Equal((false, true, true), (product.IsM4DProduct(), product.IsM3DProduct(), product.IsModel3DProduct()));
            var model = Assert.Single(product.GetModel3Ds());
            Assert.Equal(("a.sat", SatModel.Length, ModelType.M3D, ModelFormat.SatVolume, "partA", 1),
                (model.ModelFileName, model.ModelSizeInBytes, model.ModelType, model.ModelFormat, model.M3DPartName, model.DataItemIndex));
            Assert.Equal(new[] { 1.0, 2, 3, 0, 0, 90, 0.6, 0.3, 0.08 }, model.Position3D.Concat(model.Rotation3D).Concat(model.Size3D));
            Assert.Equal(SatModel, product.GetDataItems().First().GetModel3DContent());
            // B has no model, so asking it for one throws ArgumentException.
            Assert.Throws<ArgumentException>(() => product.GetDataItems().Last().GetModel3D());

            var m4d = ReadWrittenUld(productModel: new byte[] { 1 });
            Assert.Equal((true, false), (m4d.IsM4DProduct(), m4d.IsM3DProduct()));
            // A product model without a file name is reported as "unknown.m4d".
            Assert.Equal((ModelType.M4D, "unknown.m4d"), (m4d.GetModel3Ds().Single().ModelType, m4d.GetModel3Ds().Single().ModelFileName));
        }

        [Fact]
        public void GetModelFileFormat_NeedsBothMarkersForSat()
        {
            Assert.Equal(ModelFormat.SatVolume, DataItemModelExtensions.GetModelFileFormat(SatModel));
            // Input without the full marker text, including a single zero byte, gives Huddle.
            Assert.Equal(ModelFormat.Huddle, DataItemModelExtensions.GetModelFileFormat(Encoding.UTF8.GetBytes("ACIS")));
            Assert.Equal(ModelFormat.Huddle, DataItemModelExtensions.GetModelFileFormat(new byte[] { 0 }));
        }

        [Fact]
        public void Accessories_SurviveASaveToUldAndARead()
        {
            var product = ReadWrittenUld();
            // The non-ASCII "ü" checks that text keeps its characters through writing and reading
            // the file.
            var accessories = new List<AccessoryCombination> { new AccessoryCombination { CombinationId = 7, Name = "Lens", AdditionalText10 = "ü" } };
            product.SaveAccessories(accessories);
            var path = Path.Combine(_folder, "accessories.uld");
            File.WriteAllBytes(path, ((UldProduct)product).SaveToArray());

            var read = Assert.Single(new FileInfo(path).ReadUld().ReadAccessories());
            Assert.Equal((7, "Lens", "ü"), (read.CombinationId, read.Name, read.AdditionalText10));
        }

        [Fact]
        public void MountingChecks_PassOnlyForFlagsInsideTheirMask()
        {
            var floor = ReadWrittenUld(2);
            // Mounting type 2 passes the floor and standing checks but not wall or ceiling.
            Assert.Equal((true, true, false, false), (floor.IsFloorMounted(), floor.IsStandingMounted(), floor.IsWallMounted(), floor.IsCeillingMounted()));
            var floorAndWall = ReadWrittenUld(2 | 4);
            // Adding flag 4 makes both the floor and the wall check fail.
            Assert.Equal((false, false), (floorAndWall.IsFloorMounted(), floorAndWall.IsWallMounted()));
            var none = ReadWrittenUld(0);
            // Mounting type 0 passes the pole, working-plane and surface checks.
            Assert.True(none.IsPoleMounted() && none.IsWorkingPlaneMounted() && none.IsSurfaceMounted());
        }

        [Fact]
        public void ToDoubleArray_DropsWhatIsNotADouble_AndNeedsAnObjectArray()
        {
            // The boxed int 2 is dropped rather than converted.
            Assert.Equal(new[] { 1.0, 3.0 }, new object[] { 1.0, 2, 3.0 }.ToDoubleArray());
            // A double[] is not an object[], and the method throws ArgumentException for it.
            Assert.Throws<ArgumentException>(() => new[] { 1.0 }.ToDoubleArray());
        }
    }
}
