/*
 * Lays out a nested dictionary as a single "Results" worksheet: column A holds point labels, and
 * each series gets its own column from B onward. CreateExcelFile builds the workbook and hands
 * back its stream. SaveToFile reopens such a stream in a new document and writes it to a path.
 */
using Landeno.PhotometrySuite.ChartsDataTable.Factory.LandenoExcelComponent;
using System.Collections.Generic;
using System.IO;

namespace Landeno.PhotometrySuite.ChartsDataTable.Factory
{
    class ExcelFactory
    {
        internal MemoryStream CreateExcelFile(Dictionary<string, Dictionary<string, double>> dataTableRaw)
        {
            var excelDoc = new LandenoExcelDocument();
            var sheetName = "Results";
            excelDoc.AddWorksheet(sheetName);

            uint columnIndex = 2;
            var isFirstSeries = true;
            
            foreach (var series in dataTableRaw)
            {
                uint rowIndex = 1;
                // Each series fills one column from B, with its name in row 1. For example, series
                // S with points p=1.5 and q=2 gives B1=S, A2=p, B2=1.5, A3=q, B3=2.
                excelDoc.SetCellValue(sheetName, columnIndex, rowIndex, series.Key);
                rowIndex++;

                foreach (var point in series.Value)
                {
                    // Column A labels are written only while filling the first series; later
                    // series are placed row by row in their own enumeration order, not matched to
                    // those labels by key.
                    if (isFirstSeries)
                    {
                        excelDoc.SetCellValue(sheetName, 1, rowIndex, point.Key);
                    }

                    excelDoc.SetCellValue(sheetName, columnIndex, rowIndex, point.Value);
                    rowIndex++;
                }

                isFirstSeries = false;
                columnIndex++;
            }

            return excelDoc.GetMemoryStream();
        }

        internal void SaveToFile(MemoryStream memoryStream, string filepath)
        {
            // The document made here starts empty, and OpenDocument swaps in the given stream as
            // its content before SaveAs.
            var excelDoc = new LandenoExcelDocument();
            excelDoc.OpenDocument(memoryStream);
            excelDoc.SaveAs(filepath);
        }
    }
}
