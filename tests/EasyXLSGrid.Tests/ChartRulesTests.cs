using System.IO.Compression;
using System.Web.UI.DataVisualization.Charting;
using EasyXLS;
using EasyXLS.Charts;
using EasyXLSDemoApp.EasyXLSData;
using Xunit;

namespace EasyXLSGrid.Tests
{
    /// <summary>The chart rules the charts job rests on: the type mapping, the type families and the value axis.</summary>
    public class ChartRulesTests
    {
        private class Families : EasyXLSGridChart
        {
            public bool Pie(int type) { return IsPieChart(type); }
            public bool Column(int type) { return IsColumnChart(type); }
            public bool Bar(int type) { return IsBarChart(type); }
            public bool Stacked100(int type) { return Is100Stacked(type); }
            public bool ReversedLegend(int type) { return IsChartToReverseLegend(type); }
            public Axis ValueAxis(ExcelDocument document, int chart)
            {
                ExcelChart excelChart = ((ExcelWorksheet)document.easy_getSheetAt(0)).easy_getChartAt(chart);
                return configureYAxis(excelChart.easy_getValueYAxis(), excelChart.easy_getChartType(), excelChart.easy_getChartArea(), excelChart, document.getTheme());
            }
        }

        [Fact]
        public void ExcelChartTypesMapByFamily()
        {
            EasyXLSGridChart chart = new EasyXLSGridChart();
            Assert.Equal(SeriesChartType.Column, chart.getChartType(0));
            Assert.Equal(SeriesChartType.StackedColumn100, chart.getChartType(2));
            Assert.Equal(SeriesChartType.Bar, chart.getChartType(10));
            Assert.Equal(SeriesChartType.StackedBar, chart.getChartType(11));
            Assert.Equal(SeriesChartType.Line, chart.getChartType(23));
            Assert.Equal(SeriesChartType.Pie, chart.getChartType(30));
            Assert.Equal(SeriesChartType.Pie, chart.getChartType(35));
            Assert.Equal(SeriesChartType.Point, chart.getChartType(40));
            Assert.Equal(SeriesChartType.StackedArea, chart.getChartType(51));
            Assert.Equal(SeriesChartType.Doughnut, chart.getChartType(60));
            Assert.Equal(SeriesChartType.Radar, chart.getChartType(72));
            Assert.Equal(SeriesChartType.Bubble, chart.getChartType(90));
            Assert.Equal(SeriesChartType.Stock, chart.getChartType(101));
            Assert.Equal(SeriesChartType.Column, chart.getChartType(116));
            Assert.Equal(SeriesChartType.Area, chart.getChartType(999));
        }

        [Fact]
        public void ChartTypesBelongToTheirFamilies()
        {
            Families families = new Families();
            Assert.True(families.Pie(30) && families.Pie(32) && families.Pie(35) && !families.Pie(60));
            Assert.True(families.Column(0) && families.Column(6) && !families.Column(10) && !families.Column(20));
            Assert.True(families.Bar(10) && families.Bar(123) && !families.Bar(0));
            Assert.True(families.Stacked100(2) && families.Stacked100(52) && !families.Stacked100(1));
            Assert.True(families.ReversedLegend(30) && families.ReversedLegend(0) && !families.ReversedLegend(1));
        }

        [Fact]
        public void AValueAxisKeepsItsFixedMinimum()
        {
            // the first chart's value axis starts at 20; the second's minimum is automatic
            string path = Workbooks.Charts();
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Update))
                Workbooks.Write(zip, "xl/charts/chart1.xml", Workbooks.Read(zip, "xl/charts/chart1.xml").Replace(
                    "<c:orientation val=\"minMax\"/></c:scaling><c:axPos val=\"l\"/>", "<c:orientation val=\"minMax\"/><c:min val=\"20\"/></c:scaling><c:axPos val=\"l\"/>"));
            ExcelDocument document = new ExcelDocument();
            document.easy_LoadXLSXFile(path);
            Families chart = new Families();
            Assert.Equal(20, chart.ValueAxis(document, 0).Minimum);
            Assert.True(double.IsNaN(chart.ValueAxis(document, 1).Minimum));
        }
    }
}
