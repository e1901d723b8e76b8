/*
 * Tests the spreadsheet output: DataTableFactory saving a table of series to an .xlsx file, and
 * LandenoExcelDocument placing cells, columns and shared strings, then reopening and resaving a
 * file. Results are read back with the Open XML SDK. Each test works in its own temporary folder,
 * which Dispose deletes with its contents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Landeno.PhotometrySuite.ChartsDataTable.Factory;
using Landeno.PhotometrySuite.ChartsDataTable.Factory.LandenoExcelComponent;
using Xunit;

namespace Program.Tests
{
    public class DataTableTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("datatable").FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// Maps each cell reference to its text, looking up shared-string cells by their index in
        /// the shared string table. Single() makes it throw unless the workbook has exactly one
        /// worksheet.
        /// </summary>
        private static Dictionary<string, string> ReadCells(string path)
        {
            using var document = SpreadsheetDocument.Open(path, false);
            var strings = document.WorkbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>()
                .Select(item => item.InnerText).ToList();
            return document.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Cell>().ToDictionary(
                cell => cell.CellReference.Value,
                cell => cell.DataType?.Value == CellValues.SharedString ? strings[int.Parse(cell.InnerText)] : cell.InnerText);
        }

        [Fact]
        public void CreateDataTable_SavesSeriesAsColumns_AndRefusesToOverwrite()
        {
            var factory = new DataTableFactory(DataTableFormat.Xlsx);
            var series = new Dictionary<string, Dictionary<string, double>>
            {
                ["S"] = new Dictionary<string, double> { ["p"] = 1.5, ["q"] = 2 },
                ["T"] = new Dictionary<string, double> { ["p"] = 3, ["q"] = 4.25 }
            };
            var path = Path.Combine(_folder, "table.xlsx");

            Assert.True(factory.SaveToFile(factory.CreateDataTable(series), path, false));

            var cells = ReadCells(path);
            // Series names fill row 1 from column B, row labels fill column A from row 2, and A1
            // stays empty; 2.0 is written as 2.
            Assert.Equal(new[] { "A2", "A3", "B1", "B2", "B3", "C1", "C2", "C3" }, cells.Keys.OrderBy(k => k));
            Assert.Equal(("S", "T", "p", "q"), (cells["B1"], cells["C1"], cells["A2"], cells["A3"]));
            Assert.Equal(("1.5", "2", "3", "4.25"), (cells["B2"], cells["B3"], cells["C2"], cells["C3"]));

            var written = File.GetLastWriteTimeUtc(path);
            // With overwrite false, a second save to the same path returns false, and the
            // unchanged write time shows the file was not touched.
            Assert.False(factory.SaveToFile(factory.CreateDataTable(series), path, false));
            Assert.Equal(written, File.GetLastWriteTimeUtc(path));
        }

        /// <summary>
        /// Column letters have no zero digit: 26 is Z, and 27 is 1×26+1, which is AA.
        /// </summary>
        [Theory]
        [InlineData(1u, "A")]
        [InlineData(26u, "Z")]
        [InlineData(27u, "AA")]
        [InlineData(28u, "AB")]
        public void ColumnNameFromIndex_CountsInBijectiveBase26(uint index, string name)
        {
            using var document = new LandenoExcelDocument();
            Assert.Equal(name, document.ColumnNameFromIndex(index));
        }

        [Fact]
        public void SetCellValue_KeepsRowsAndCellsInOrder_AndSharesRepeatedText()
        {
            using var document = new LandenoExcelDocument();
            document.AddWorksheet("Sheet");
            var sheet = document.GetWorksheetBySheetName("Sheet");
            sheet.InsertAt(new SheetDimension { Reference = "A1:C4" }, 0);
            // The arguments run sheet, column, row, value, so (3, 4) is C4. The cells are set out
            // of order on purpose.
            document.SetCellValue("Sheet", 3, 4, "x");
            document.SetCellValue("Sheet", 1, 4, "x");
            document.SetCellValue("Sheet", 2, 2, true);

            // The dimension inserted first stays first, and cols is placed before sheetData, as
            // the schema's element order requires.
            Assert.Equal(new[] { "dimension", "cols", "sheetData" }, sheet.ChildElements.Select(e => e.LocalName));
            // Rows come out in row order, and cells in column order within a row.
            Assert.Equal(new[] { "B2", "A4", "C4" }, sheet.Descendants<Cell>().Select(c => c.CellReference.Value));
            Assert.Equal(new uint[] { 1, 2, 3 }, sheet.Descendants<Column>().Select(c => c.Min.Value));
            // "x" was set twice but is stored once.
            Assert.Single(document._openXmlDocument.WorkbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>());
            Assert.Equal("x", document.GetCellValue("Sheet", 1, 4));
            Assert.Equal("TRUE", document.GetCellValue("Sheet", 2, 2));
            document.SetCellValue("Sheet", 3, 4, new DateTime(1900, 1, 1));
            // A date is stored as a serial day number rather than text; this date gives 2.
            Assert.Equal("2", document.GetCellValue("Sheet", 3, 4));
        }

        [Fact]
        public void OpenDocument_EditsASavedFile_AndSavesItAgain()
        {
            var path = Path.Combine(_folder, "first.xlsx");
            var again = Path.Combine(_folder, "again.xlsx");
            using (var document = new LandenoExcelDocument())
            {
                document.AddWorksheet("Sheet");
                document.SetCellValue("Sheet", 1, 1, "first");
                document.SaveAs(path);
            }

            using (var document = new LandenoExcelDocument())
            {
                document.OpenDocument(path);
                document.SetCellValue("Sheet", 2, 1, 2.5);
                document.SetCellValue("Sheet", 1, 2, new DateTime(1900, 1, 1));
                document.SaveAs(again);
            }

            var cells = ReadCells(again);
            // The first text survives the reopen, next to the number in B1 and the date's day
            // number in A2.
            Assert.Equal(("first", "2.5", "2"), (cells["A1"], cells["B1"], cells["A2"]));
        }
    }
}
