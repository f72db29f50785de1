using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace EasyXLSGrid.Tests
{
    /// <summary>Makes the tests' workbooks with NPOI.</summary>
    public static class Workbooks
    {
        public static IWorkbook Create(bool xlsx)
        {
            return xlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
        }

        public static string Save(IWorkbook workbook, string name = null)
        {
            string extension = workbook is XSSFWorkbook ? ".xlsx" : ".xls";
            string path = Path.Combine(Path.GetTempPath(), (name ?? "book" + Guid.NewGuid().ToString("N").Substring(0, 8)) + extension);
            using (FileStream stream = File.Create(path)) workbook.Write(stream);
            return path;
        }

        public static ICell Cell(ISheet sheet, int row, int column)
        {
            IRow sheetRow = sheet.GetRow(row) ?? sheet.CreateRow(row);
            return sheetRow.GetCell(column) ?? sheetRow.CreateCell(column);
        }

        public static ICellStyle Format(IWorkbook workbook, string format)
        {
            ICellStyle style = workbook.CreateCellStyle();
            style.DataFormat = workbook.CreateDataFormat().GetFormat(format);
            return style;
        }

        /// <summary>A sheet of the values the viewer formats: numbers, percentages, dates, formulas, red negatives, text.</summary>
        public static string Values(bool xlsx)
        {
            IWorkbook workbook = Create(xlsx);
            ISheet sheet = workbook.CreateSheet("Values");
            Cell(sheet, 0, 0).SetCellValue("Name");
            Cell(sheet, 0, 1).SetCellValue(1234.5);
            Cell(sheet, 0, 1).CellStyle = Format(workbook, "#,##0.00");
            Cell(sheet, 0, 2).SetCellValue(0.25);
            Cell(sheet, 0, 2).CellStyle = Format(workbook, "0%");
            Cell(sheet, 0, 3).SetCellValue(new DateTime(2026, 3, 15));
            Cell(sheet, 0, 3).CellStyle = Format(workbook, "dd/mm/yyyy");
            Cell(sheet, 0, 4).SetCellFormula("B1*2+SUM(B2:B3)");
            Cell(sheet, 0, 4).CellStyle = Format(workbook, "0.0");
            Cell(sheet, 0, 5).SetCellValue(-5);
            Cell(sheet, 0, 5).CellStyle = Format(workbook, "0;[Red]-0");
            Cell(sheet, 1, 1).SetCellValue(1);
            Cell(sheet, 2, 1).SetCellValue(2);
            Cell(sheet, 2, 0).SetCellValue("hidden row");
            sheet.GetRow(2).ZeroHeight = true;
            Cell(sheet, 3, 0).SetCellValue("last");
            Cell(sheet, 3, 6).SetCellValue("hidden column");
            sheet.SetColumnHidden(6, true);
            sheet.SetColumnWidth(0, 20 * 256);
            sheet.GetRow(3).HeightInPoints = 30;
            return Save(workbook);
        }

        /// <summary>A sheet of the given number of rows, "row N" in column A.</summary>
        public static string Rows(int count, bool xlsx = true)
        {
            IWorkbook workbook = Create(xlsx);
            ISheet sheet = workbook.CreateSheet("Rows");
            for (int i = 0; i < count; i++) Cell(sheet, i, 0).SetCellValue("row " + (i + 1));
            return Save(workbook);
        }
    }
}
