// Stand-in for the EasyXLS library (not served by any registry): reads the charts of an .xls
// sheet through NPOI's HSSFChart (type, title, series and category ranges), anchored by the
// sheet's drawing.
using System;
using System.Collections.Generic;
using NPOI.DDF;
using NPOI.HSSF.Record;
using NPOI.HSSF.Record.Chart;
using NPOI.HSSF.UserModel;
using NPOI.SS.Formula;
using NPOI.SS.Formula.PTG;

namespace EasyXLS.Charts
{
    internal static class ChartRecords
    {
        public static void Read(HSSFSheet sheet, List<ExcelChart> charts)
        {
            HSSFChart[] records = HSSFChart.GetSheetCharts(sheet);
            List<HSSFClientAnchor> anchors = Anchors(sheet);
            HSSFEvaluationWorkbook book = HSSFEvaluationWorkbook.Create((HSSFWorkbook)sheet.Workbook);
            for (int i = 0; i < records.Length; i++)
            {
                HSSFChart record = records[i];
                ExcelChart chart = new ExcelChart();
                if (i < anchors.Count) chart.Place(sheet, anchors[i]);
                switch (record.Type)
                {
                    case HSSFChartType.Line: chart.ChartType = 20; break;
                    case HSSFChartType.Pie: chart.ChartType = 30; break;
                    case HSSFChartType.Scatter: chart.ChartType = 40; break;
                    case HSSFChartType.Area: chart.ChartType = 50; break;
                    default: chart.ChartType = 0; break;
                }
                chart.Title.Text = record.ChartTitle ?? "";
                string prefix = "='" + sheet.SheetName.Replace("'", "''") + "'!";
                foreach (HSSFChart.HSSFSeries data in record.Series)
                {
                    ExcelSeries series = new ExcelSeries { Name = data.SeriesTitle ?? "" };
                    series.Name = Link(book, prefix, data.GetDataName()) ?? series.Name;
                    series.Values = Link(book, prefix, data.GetDataValues()) ?? series.Values;
                    if (chart.CategoryLabels == "") chart.CategoryLabels = Link(book, prefix, data.GetDataCategoryLabels()) ?? "";
                    chart.Series.Add(series);
                }
                charts.Add(chart);
            }
        }

        /// <summary>
        /// The anchors of the sheet's chart objects, in order: each drawing record's client anchor that an object record
        /// of a chart follows. They are read from the sheet's records before NPOI gathers them for its drawing.
        /// </summary>
        private static List<HSSFClientAnchor> Anchors(HSSFSheet sheet)
        {
            List<HSSFClientAnchor> anchors = new List<HSSFClientAnchor>();
            EscherClientAnchorRecord last = null;
            foreach (RecordBase record in sheet.Sheet.Records)
            {
                if (record is DrawingRecord)
                {
                    byte[] data = ((DrawingRecord)record).Data;
                    DefaultEscherRecordFactory factory = new DefaultEscherRecordFactory();
                    for (int position = 0; position < data.Length;)
                    {
                        EscherRecord escher = factory.CreateRecord(data, position);
                        position += escher.FillFields(data, position, factory);
                        last = Find(escher) ?? last;
                    }
                }
                else if (record is EscherAggregate)
                    foreach (EscherRecord escher in ((EscherAggregate)record).EscherRecords)
                        last = Find(escher) ?? last;
                ObjRecord obj = record as ObjRecord;
                if (obj != null && obj.SubRecords.Count > 0 && last != null &&
                    ((CommonObjectDataSubRecord)obj.SubRecords[0]).ObjectType == CommonObjectType.Chart)
                    anchors.Add(new HSSFClientAnchor(last.Dx1, last.Dy1, last.Dx2, last.Dy2, last.Col1, last.Row1, last.Col2, last.Row2));
            }
            return anchors;
        }

        private static EscherClientAnchorRecord Find(EscherRecord escher)
        {
            EscherClientAnchorRecord found = escher as EscherClientAnchorRecord;
            foreach (EscherRecord child in escher.ChildRecords)
                found = Find(child) ?? found;
            return found;
        }

        /// <summary>
        /// The cells a link refers to, as "=Sheet!$A$1:$B$2", with the sheet of its 3-D reference, or the chart's own sheet
        /// where the reference names none; null where the link refers to no cells.
        /// </summary>
        private static string Link(HSSFEvaluationWorkbook book, string prefix, BRAIRecord link)
        {
            Ptg[] formula = link == null ? null : link.FormulaOfLink;
            if (formula == null || !Array.Exists(formula, ptg => ptg is RefPtgBase || ptg is AreaPtgBase)) return null;
            string text = FormulaRenderer.ToFormulaString(book, formula);
            return text.Contains("!") ? "=" + text : prefix + text;
        }
    }
}
