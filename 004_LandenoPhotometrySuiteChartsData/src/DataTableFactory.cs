/*
 * Turns a table of named series, each mapping point labels to values, into an in-memory
 * spreadsheet, and writes such a stream to disk. The writer is picked from the format given at
 * construction, and both calls share one ExcelFactory that is created on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Landeno.PhotometrySuite.ChartsDataTable.Factory
{
    public class DataTableFactory
    {
        private ExcelFactory _excelFactory;

        public DataTableFactory(DataTableFormat dataTableFormat)
        {
            DataTableFormat = dataTableFormat;
        }

        public DataTableFormat DataTableFormat { get; }

        public MemoryStream CreateDataTable(Dictionary<string, Dictionary<string, double>> dataTableRaw)
        {
            var memoryStream = new MemoryStream();

            // Any format value other than Xlsx skips the switch, and the empty stream created
            // above is returned.
            switch (DataTableFormat)
            {
                case DataTableFormat.Xlsx:
                    if (_excelFactory == null) _excelFactory = new ExcelFactory();
                    memoryStream = _excelFactory.CreateExcelFile(dataTableRaw);
                    break;
            }


            return memoryStream;
        }

        public bool SaveToFile(MemoryStream dataTable, string filepath, bool overrideFile)
        {
            // With overrideFile false, an existing file is left untouched and false is returned;
            // otherwise true is returned once the format branch has run.
            if (!overrideFile && File.Exists(filepath)) return false;

            switch (DataTableFormat)
            {
                case DataTableFormat.Xlsx:
                    if (_excelFactory == null) _excelFactory = new ExcelFactory();
                    _excelFactory.SaveToFile(dataTable, filepath);
                    break;
            }

            return true;
        }
    }

    [Flags]
    public enum DataTableFormat
    {
        Xlsx
    }
}
