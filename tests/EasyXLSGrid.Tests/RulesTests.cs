using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using EasyXLS;
using EasyXLSDemoApp.EasyXLSData;
using EasyXLSDemoApp.EasyXLSGrid;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using Xunit;

namespace EasyXLSGrid.Tests
{
    /// <summary>The rules the viewer's jobs rest on: date formats, formula rebuilding, the chart table.</summary>
    public class RulesTests
    {
        [Fact]
        public void ExcelDateFormatsBecomeNetFormats()
        {
            Assert.Equal("dd/MM/yyyy", EasyXLSGridFormat.FormatTheDateAndTime("dd/mm/yyyy"));
            Assert.Equal("HH:mm:ss", EasyXLSGridFormat.FormatTheDateAndTime("hh:mm:ss"));
            Assert.Equal("h:mm tt", EasyXLSGridFormat.FormatTheDateAndTime("h:mm AM/PM"));
            Assert.Equal("MMMM d, yyyy", EasyXLSGridFormat.FormatTheDateAndTime("[$-409]mmmm d, yyyy;@"));
            Assert.Equal("mm:ss", EasyXLSGridFormat.FormatTheDateAndTime("mm:ss"));
            // elapsed time: the bracketed hours stay
            Assert.Equal("H:mm:ss", EasyXLSGridFormat.FormatTheDateAndTime("[h]:mm:ss"));
            Assert.Equal("", EasyXLSGridFormat.FormatTheDateAndTime("#,##0.00"));
            Assert.Equal("", EasyXLSGridFormat.FormatTheDateAndTime("General"));
        }

        [Fact]
        public void DatesAreWrittenWithTheirExcelFormat()
        {
            DateTime date = new DateTime(2026, 3, 5, 14, 7, 0);
            Assert.Equal("05/03/2026", EasyXLSGridFormat.ReturnUnreadableDateTimeValues(date, "dd/mm/yyyy").Replace(CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator, "/"));
            Assert.Equal("5", EasyXLSGridFormat.ReturnUnreadableDateTimeValues(date, "d"));
            Assert.Equal(date.ToString(), EasyXLSGridFormat.ReturnUnreadableDateTimeValues(date, "0.00"));
        }

        private static string Rebuild(EasyXLS.Util.List pieces, int row, int col)
        {
            string formula = "";
            foreach (object piece in pieces)
                formula += piece is string ? (string)piece : ((string[,])piece)[row, col];
            return formula;
        }

        [Fact]
        public void FormulaReferencesShiftWithTheCellButNotTheirDollarParts()
        {
            EasyXLS.Util.List pieces = new EasyXLSGridFormula().getDynamicReferenceFormula(1, 0, 2, 1,
                "=AND($B2>A$1,LOG10(A2)<1,\"A1\"=Sheet1!C3)", null, null, null);
            Assert.Equal("=AND($B2>A$1,LOG10(A2)<1,\"A1\"=Sheet1!C3)", Rebuild(pieces, 0, 0));
            Assert.Equal("=AND($B3>B$1,LOG10(B3)<1,\"A1\"=Sheet1!D4)", Rebuild(pieces, 1, 1));
            Assert.Equal("=AND($B2>Z$1,LOG10(Z2)<1,\"A1\"=Sheet1!AB3)", Rebuild(
                new EasyXLSGridFormula().getDynamicReferenceFormula(0, 0, 0, 25, "=AND($B2>A$1,LOG10(A2)<1,\"A1\"=Sheet1!C3)", null, null, null), 0, 25));
        }

        [Fact]
        public void TheRangeHoldingACellGivesItsFormula()
        {
            // keys: {firstRow, firstCol, lastRow, lastCol, condition}; the first range has two formula conditions
            int[] first = { 1, 0, 2, 1, 0 }, firstSecondCondition = { 1, 0, 2, 1, 1 }, second = { 5, 5, 6, 6, 0 };
            Dictionary<int[], EasyXLS.Util.List> formulas = new Dictionary<int[], EasyXLS.Util.List>
            {
                { first, new EasyXLS.Util.List() }, { firstSecondCondition, new EasyXLS.Util.List() }, { second, new EasyXLS.Util.List() }
            };
            EasyXLSGridFormula gridFormula = new EasyXLSGridFormula();
            Assert.Same(second, gridFormula.getTheRequiredList(6, 5, 0, formulas));
            Assert.Same(first, gridFormula.getTheRequiredList(1, 1, 0, formulas));
            Assert.Same(firstSecondCondition, gridFormula.getTheRequiredList(1, 1, 1, formulas));
            Assert.Null(gridFormula.getTheRequiredList(3, 0, 0, formulas));
        }

        private static DataTable Styles(int rows, int cols, int width, int height)
        {
            DataTable styles = new DataTable();
            for (int c = 0; c < cols; c++) styles.Columns.Add("Col" + c, typeof(CellStyleData));
            for (int r = 0; r < rows; r++)
                styles.Rows.Add(Enumerable.Range(0, cols).Select(c => (object)new CellStyleData(null, "", width, false, height, null, "")).ToArray());
            return styles;
        }

        private static ExcelTable Table(params CellRangeAddress[] merged)
        {
            IWorkbook workbook = Workbooks.Create(true);
            ISheet sheet = workbook.CreateSheet("Merged");
            Workbooks.Cell(sheet, 0, 0).SetCellValue("x");
            foreach (CellRangeAddress range in merged) sheet.AddMergedRegion(range);
            ExcelDocument document = new ExcelDocument();
            document.easy_LoadXLSXFile(Workbooks.Save(workbook));
            return ((ExcelWorksheet)document.easy_getSheetAt(0)).easy_getExcelTable();
        }

        [Fact]
        public void AChartSpansTheCellsItCovers()
        {
            DataTable styles = Styles(10, 6, 65, 21);
            ChartData chart = new ChartData("chart.png", 1, 1, 200, 70);
            Assert.Equal(3, chart.GetChartColSpan(styles, 1, 1, Table()));
            Assert.Equal(4, chart.GetChartRowSpan(styles, 1, 1, Table()));
            // an anchor on a merged range spans that range
            ExcelTable merged = Table(new CellRangeAddress(1, 2, 1, 5));
            Assert.Equal(5, chart.GetChartColSpan(styles, 1, 1, merged));
            Assert.Equal(2, chart.GetChartRowSpan(styles, 1, 1, merged));
        }

        [Fact]
        public void ChartsAreMergedIntoTheValuesTable()
        {
            DataTable values = new DataTable();
            for (int c = 0; c < 3; c++) values.Columns.Add();
            for (int r = 0; r < 3; r++) values.Rows.Add("r" + r + "c0", "r" + r + "c1", "r" + r + "c2");
            DataTable charts = new DataTable();
            charts.Columns.Add("PictureURL0", typeof(ChartData));
            charts.Rows.Add(new ChartData("chart.png", 3, 3, 130, 42) { ColSpan = 2, RowSpan = 2 });

            // the values start at B2; the chart at D4 grows the table to the cells it spans
            DataTable all = ChartData.CreateOne(values, charts, 1, 1);
            Assert.Equal(4, all.Columns.Count);
            Assert.Equal(4, all.Rows.Count);
            Assert.Equal(new object[] { "r1c0", "r1c1", "r1c2", "" }, all.Rows[1].ItemArray);
            Assert.Equal(new object[] { "r2c0", "r2c1", "chart.png", "" }, all.Rows[2].ItemArray);
            Assert.Equal(new object[] { "", "", "", "" }, all.Rows[3].ItemArray);

            // a chart inside the values keeps all of them; a chart table without charts gives the values
            charts.Rows[0][0] = new ChartData("chart.png", 2, 2, 65, 21) { ColSpan = 1, RowSpan = 1 };
            all = ChartData.CreateOne(values, charts, 1, 1);
            Assert.Equal(new[] { 3, 3 }, new[] { all.Columns.Count, all.Rows.Count });
            Assert.Equal(new object[] { "r2c0", "r2c1", "r2c2" }, all.Rows[2].ItemArray);
            charts.Rows.Clear();
            all = ChartData.CreateOne(values, charts, 1, 1);
            Assert.Equal(new object[] { "r2c0", "r2c1", "r2c2" }, all.Rows[2].ItemArray);
        }
    }
}
