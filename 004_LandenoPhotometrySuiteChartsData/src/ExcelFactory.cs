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

            uint rowIndex = 2;
            var isFirstRow = true;
            
            foreach (var graphs in dataTableRaw)
            {
                uint collumnIndex = 1;
                // Arguments follow the callee's (column, row) order, so rowIndex picks the column.
                // Each series fills one column from B, with its name in row 1. For example, series
                // S with points p=1.5 and q=2 gives B1=S, A2=p, B2=1.5, A3=q, B3=2.
                excelDoc.SetCellValue(sheetName, rowIndex, collumnIndex, graphs.Key);
                collumnIndex++;

                foreach (var point in graphs.Value)
                {
                    // Labels go down column A from the first series only. Later values line up by
                    // position, so every series needs the same points in the same order.
                    if (isFirstRow)
                    {
                        excelDoc.SetCellValue(sheetName, 1, collumnIndex, point.Key);
                    }

                    excelDoc.SetCellValue(sheetName, rowIndex, collumnIndex, point.Value);
                    collumnIndex++;
                }

                isFirstRow = false;
                rowIndex++;
            }

            return excelDoc.GetMemoryStream();
        }

        internal void SaveToFile(MemoryStream memoryStream, string filepath)
        {
            var excelDoc = new LandenoExcelDocument();
            excelDoc.OpenDocument(memoryStream);
            excelDoc.SaveAs(filepath);
        }
    }
}
