/*
 * Wraps an Open XML spreadsheet package held in a MemoryStream so callers can add worksheets and
 * write typed cell values by numeric column and row. Each public SetCellValue overload turns its
 * value into text plus a cell type and passes it to the internal SetCellValue, which finds or
 * creates the row, cell and column entries in sorted position. Strings go through the shared
 * string table, which the constructor and both OpenDocument overloads ensure exists.
 * GetMemoryStream closes the package to flush it into the stream, while SaveAs writes a copy to
 * disk.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Landeno.PhotometrySuite.ChartsDataTable.Factory.LandenoExcelComponent
{
    /// <summary>
    ///     A <see cref="LandenoExcelDocument" /> type represents a Excel spreadsheet document package. It is implemented by
    ///     encapsulating, a
    ///     <see cref="SpreadsheetDocument">OpenXML spreadsheet document</see>. This class provides properties and methods for
    ///     working with an Excel spreadsheet document package. You can add worksheets to the
    ///     <see cref="LandenoExcelDocument" /> with values of type, bool, double or string.
    /// </summary>
    public class LandenoExcelDocument : IDisposable
    {
        /// <summary>
        /// Backing store of the package; OpenDocument replaces it, and Dispose disposes whatever
        /// stream it holds at that time, including one handed in by a caller.
        /// </summary>
        internal MemoryStream _memoryStream;
        /// <summary>
        /// Package built over _memoryStream; every member reads and writes through it.
        /// </summary>
        internal SpreadsheetDocument _openXmlDocument;

        /// <summary>
        ///     Initializes a new instance of the <see cref="LandenoExcelDocument" />.
        /// </summary>
        public LandenoExcelDocument()
        {
            // A new document starts with a workbook part, an empty shared string table and an
            // empty Sheets collection, so AddWorksheet and the string SetCellValue overload can be
            // called at once.
            _memoryStream = new MemoryStream();

            _openXmlDocument = SpreadsheetDocument.Create(_memoryStream, SpreadsheetDocumentType.Workbook);
            _openXmlDocument.AddWorkbookPart();
            _openXmlDocument.WorkbookPart.Workbook = new Workbook();
            _openXmlDocument.WorkbookPart.Workbook.Save();
            AddStringTablePart();
            _openXmlDocument.WorkbookPart.Workbook.Sheets = new Sheets();
            _openXmlDocument.WorkbookPart.Workbook.Save();
        }

        /// <summary>
        ///     Loads the Excel spreadsheet file that is passed in the filepath parameter into memory for editing.
        /// </summary>
        /// <param name="filepath">The full path of the file you want to open.</param>
        public void OpenDocument(string filepath)
        {
            // The package made by the constructor is closed and dropped; the file's bytes are
            // copied into a fresh stream, so edits stay in memory until SaveAs writes them out.
            _openXmlDocument.Close();
            _openXmlDocument.Dispose();
            _memoryStream = new MemoryStream();

            var input = File.ReadAllBytes(filepath);
            _memoryStream.Write(input, 0, input.Length);
            _openXmlDocument = SpreadsheetDocument.Open(_memoryStream, true);
            // An opened package without a shared string table gets one, since the string
            // SetCellValue overload depends on it.
            if (_openXmlDocument.WorkbookPart.SharedStringTablePart == null) AddStringTablePart();
        }

        public void OpenDocument(MemoryStream memoryStream)
        {
            _openXmlDocument.Close();
            _openXmlDocument.Dispose();

            // The caller's stream becomes this document's backing store and is edited in place;
            // Dispose will dispose it.
            _memoryStream = memoryStream;
            _openXmlDocument = SpreadsheetDocument.Open(_memoryStream, true);
            if (_openXmlDocument.WorkbookPart.SharedStringTablePart == null) AddStringTablePart();
        }

        internal void AddStringTablePart()
        {
            //Shared Strings are used in Excel to avoid duplicate strings in spreadsheet.
            //Store string only once and store all cell references which use these rows in that string item.
            var shareStringPart = _openXmlDocument.WorkbookPart.AddNewPart<SharedStringTablePart>();
            shareStringPart.SharedStringTable = new SharedStringTable();
            shareStringPart.SharedStringTable.Save();
        }

        /// <summary>
        ///     Create new Worksheet and add it to Sheets-collection
        /// </summary>
        /// <param name="name">Name for Worksheet</param>
        public void AddWorksheet(string name)
        {
            var sheets = _openXmlDocument.WorkbookPart.Workbook.GetFirstChild<Sheets>();

            var worksheetPart = _openXmlDocument.WorkbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet(new SheetData());
            worksheetPart.Worksheet.Save();

            // SheetId is one more than the current number of sheets, so a workbook with two sheets
            // gives the new one SheetId 3; Id links this entry to its worksheet part.
            var sheet = new Sheet
            {
                Id = _openXmlDocument.WorkbookPart.GetIdOfPart(worksheetPart),
                SheetId = (uint)(_openXmlDocument.WorkbookPart.Workbook.Sheets.Count() + 1),
                Name = name
            };

            sheets.Append(sheet);

            _openXmlDocument.WorkbookPart.Workbook.Save();
        }

        public void SetCellValue(string sheetName, uint columnIndex, uint rowIndex, string value)
        {
            // The cell holds the string's zero-based position in the shared string table; with "S"
            // and "p" already stored, writing "q" appends it and the cell stores "2".
            if (IndexOfSharedString(value) == -1) AddSharedString(value);
            var sharedStringIndex = IndexOfSharedString(value).ToString();
            SetCellValue(sheetName, columnIndex, rowIndex, CellValues.SharedString, sharedStringIndex);
        }

        public void SetCellValue(string sheetName, uint columnIndex, uint rowIndex, double value)
        {
            // Invariant culture keeps the decimal point, so 1.5 is stored as "1.5" whatever the
            // machine's locale.
            SetCellValue(sheetName, columnIndex, rowIndex, CellValues.Number,
                value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetCellValue(string sheetName, uint columnIndex, uint rowIndex, DateTime value)
        {
            // Stored as an OLE Automation date, a day count whose fraction is the time of day, so
            // noon adds .5.
            SetCellValue(sheetName, columnIndex, rowIndex, CellValues.Date,
                value.ToOADate().ToString(CultureInfo.InvariantCulture));
        }

        public void SetCellValue(string sheetName, uint columnIndex, uint rowIndex, bool value)
        {
            // Boolean cells hold "1" or "0".
            SetCellValue(sheetName, columnIndex, rowIndex, CellValues.Boolean, value ? "1" : "0");
        }

        public void SaveAs(string filepath)
        {
            // SaveAs writes a copy of the package to the path and returns it; only that copy is
            // closed here, so this instance stays open.
            _openXmlDocument.SaveAs(filepath).Close();
        }

        public MemoryStream GetMemoryStream()
        {
            // Closing flushes all parts into _memoryStream, so the returned stream holds the
            // finished workbook and this package is no longer open.
            _openXmlDocument.Close();

            return _memoryStream;
        }

        public void Close()
        {
            _openXmlDocument.Close();
        }


        internal void AddSharedString(string element)
        {
            var sharedStringTable = _openXmlDocument.WorkbookPart.SharedStringTablePart.SharedStringTable;
            // Adds the string only when no existing item has the same text, so repeated calls
            // leave a single entry.
            if (sharedStringTable.Count(item => item.InnerText == element) == 0)
            {
                sharedStringTable.AppendChild(new SharedStringItem(new Text(element)));
                sharedStringTable.Save();
            }
        }

        internal int IndexOfSharedString(string element)
        {
            var sharedStringTable = _openXmlDocument.WorkbookPart.SharedStringTablePart.SharedStringTable;
            // Linear scan over SharedStringItem elements; returns the zero-based position of the
            // first item whose text matches, or -1 when none does.
            var found = false;
            var i = 0;
            foreach (var item in sharedStringTable.Elements<SharedStringItem>())
            {
                if (item.InnerText == element)
                {
                    found = true;
                    break;
                }

                i++;
            }

            if (!found) return -1;

            return i;
        }

        internal string ColumnNameFromIndex(int columnIndex)
        {
            // Convert.ToUInt32 throws OverflowException for a negative index.
            return ColumnNameFromIndex(Convert.ToUInt32(columnIndex));
        }

        internal string ColumnNameFromIndex(uint columnIndex)
        {
            var columnName = string.Empty;
            // Bijective base 26 with A as 1: for 28, modulo is 1 giving "B" and the index becomes
            // 1, then modulo 0 adds "A", giving "AB"; 26 gives "Z", and 0 gives an empty string.
            while (columnIndex > 0)
            {
                var modulo = (columnIndex - 1) % 26;
                columnName = Convert.ToChar('A' + modulo) + columnName;
                columnIndex = (columnIndex - modulo) / 26;
            }

            return columnName;
        }

        internal Worksheet GetWorksheetBySheetName(string sheetName)
        {
            var wbPart = _openXmlDocument.WorkbookPart;
            // Takes the relationship id of the first Sheet entry with this name and returns the
            // worksheet part it points to.
            var rId = wbPart.Workbook.Descendants<Sheet>()
                .FirstOrDefault(s => s.Name.Equals(sheetName))?.Id;

            return ((WorksheetPart)wbPart.GetPartById(rId)).Worksheet;
        }

        /// <summary>
        ///     Sets the value of a cell, creating its row, cell and column entries where they are missing.
        /// </summary>
        /// <param name="sheetName">Name of the worksheet</param>
        /// <param name="columnIndex">column index - index starts with 1</param>
        /// <param name="rowIndex">row index - index starts with 1</param>
        /// <param name="valueType">Valuetype: string, bool, double</param>
        /// <param name="value">Cell-value</param>
        internal void SetCellValue(string sheetName, uint columnIndex, uint rowIndex, CellValues valueType, string value)
        {
            var sheet = GetWorksheetBySheetName(sheetName);

            var sheetData = sheet.GetFirstChild<SheetData>();
            Row row;
            Row rowPrevious = null;
            Cell cell;
            Cell cellPrevious = null;
            Column columnPrevious = null;
            // Column 2, row 3 gives the address "B3".
            var cellAddress = ColumnNameFromIndex(columnIndex) + rowIndex;


            if (sheetData.Elements<Row>().Count(item => item.RowIndex == rowIndex) != 0)
            {
                row = sheetData.Elements<Row>().First(item => item.RowIndex == rowIndex);
            }
            else
            {
                row = new Row { RowIndex = rowIndex };
                // A missing row is placed after the nearest existing row with a lower index,
                // keeping rows sorted; with rows 1 and 3 present, row 2 lands between them. If
                // none is lower, rowPrevious stays null and InsertAfter puts the row first.
                for (var counter = rowIndex - 1; counter > 0; counter--)
                {
                    rowPrevious = sheetData.Elements<Row>().FirstOrDefault(item => item.RowIndex == counter);
                    if (rowPrevious != null) break;
                }

                sheetData.InsertAfter(row, rowPrevious);
            }

            if (row.Elements<Cell>().Count(item => item.CellReference.Value == cellAddress) > 0)
            {
                cell = row.Elements<Cell>().First(item => item.CellReference.Value == cellAddress);
            }
            else
            {
                // Cells follow the same rule: a new cell goes after the nearest existing cell to
                // its left in this row, or first when there is none.
                for (var counter = columnIndex - 1; counter > 0; counter--)
                {
                    cellPrevious = row.Elements<Cell>().FirstOrDefault(item => item.CellReference.Value ==
                                                                               ColumnNameFromIndex(counter) +
                                                                               rowIndex);
                    if (cellPrevious != null) break;
                }

                cell = new Cell { CellReference = cellAddress };
                row.InsertAfter(cell, cellPrevious);
            }

            // The cols element must come right before sheetData, after any view or dimension
            // elements.
            var columns = sheet.Elements<Columns>().FirstOrDefault() ?? sheet.InsertBefore(new Columns(), sheetData);
            // Column entries are matched by Min only; a missing one gets a single-column span of
            // width 9, inserted after the nearest entry with a lower Min.
            if (columns.Elements<Column>().Count(item => item.Min == columnIndex) == 0)
            {
                for (var counter = columnIndex - 1; counter > 0; counter--)
                {
                    columnPrevious = columns.Elements<Column>().FirstOrDefault(item => item.Min == counter);
                    if (columnPrevious != null) break;
                }

                columns.InsertAfter(new Column
                {
                    Min = columnIndex,
                    Max = columnIndex,
                    CustomWidth = true,
                    Width = 9
                }, columnPrevious);
            }

            cell.CellValue = new CellValue(value);
            // Date values get no type attribute, and lose any earlier one, so the cell holds a
            // plain number.
            cell.DataType = valueType != CellValues.Date ? new EnumValue<CellValues>(valueType) : null;
            sheet.Save();
        }

        internal string GetCellValue(string sheetName, uint columnIndex, uint rowIndex)
        {
            // Returns the cell's text decoded by type: shared string indexes are looked up in the
            // table, booleans become "TRUE" or "FALSE", and numbers or untyped cells come back as
            // raw text.
            string value = null;
            var theSheet = _openXmlDocument.WorkbookPart.Workbook.Descendants<Sheet>()
                .FirstOrDefault(s => s.Name == sheetName);
            var cell = ((WorksheetPart)_openXmlDocument.WorkbookPart.GetPartById(theSheet.Id)).Worksheet
                .Descendants<Cell>()
                .FirstOrDefault(c => c.CellReference == ColumnNameFromIndex(columnIndex) + rowIndex);


            // A cell with no text yields null.
            if (cell.InnerText.Length > 0)
            {
                value = cell.InnerText;
                if (cell.DataType != null)
                    switch (cell.DataType.Value)
                    {
                        case CellValues.SharedString:
                            var stringTablePart =
                                _openXmlDocument.WorkbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();

                            // The stored text is the item's position, so "2" returns the third
                            // shared string.
                            if (stringTablePart != null) value = stringTablePart.SharedStringTable.ElementAt(int.Parse(value)).InnerText;
                            break;

                        case CellValues.Boolean:
                            switch (value)
                            {
                                case "0":
                                    value = "FALSE";
                                    break;
                                // Any value other than "0" reads as "TRUE".
                                default:
                                    value = "TRUE";
                                    break;
                            }

                            break;
                    }
            }


            return value;
        }

        public void Dispose()
        {
            // Disposes the package and then whichever stream currently backs it.
            _openXmlDocument?.Dispose();
            _memoryStream?.Dispose();
        }
    }
}
