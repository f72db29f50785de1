using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace EasyXLSGrid.Tests
{
    /// <summary>Charts through the running site.</summary>
    [Collection("site")]
    public class ChartTests
    {
        private readonly Site _site;

        public ChartTests(Site site)
        {
            _site = site;
        }

        /// <summary>The grid's chart pictures: the row each starts in, its cell's opening tag and its file, by chart number.</summary>
        private static Dictionary<int, Tuple<int, string, string>> Charts(Browser browser)
        {
            Dictionary<int, Tuple<int, string, string>> charts = new Dictionary<int, Tuple<int, string, string>>();
            string[] rows = Regex.Split(browser.Html.Substring(browser.Html.IndexOf("id=\"grvEasyXLSGrid\"")), "<tr");
            for (int row = 2; row < rows.Length; row++)
                foreach (Match chart in Regex.Matches(rows[row], "(<td[^>]*>)<img id=\"[^\"]*\" src=\"\\.\\./EasyXLSChartFiles/" + browser.Session + "/(Chart([0-9])_[0-9]+\\.png)\""))
                    charts[int.Parse(chart.Groups[3].Value)] = Tuple.Create(row - 2, chart.Groups[1].Value,
                        Path.Combine(Site.SessionFolder("EasyXLSChartFiles", browser.Session), chart.Groups[2].Value));
            return charts;
        }

        [Fact]
        public void ChartsShowAtTheirAnchors()
        {
            Browser browser = new Browser(_site);
            browser.Load(Workbooks.Charts(), right: "R29");
            Assert.Equal("", browser.Error());
            Dictionary<int, Tuple<int, string, string>> charts = Charts(browser);
            // the column chart at E2, the line chart at E16, the pie chart at M2; the one at T30 is out of the range
            Assert.Equal(new[] { 0, 1, 2 }, charts.Keys.OrderBy(key => key));
            Assert.Equal(new[] { 1, 15, 1 }, new[] { charts[0].Item1, charts[1].Item1, charts[2].Item1 });
            Assert.All(charts.Values, chart => Assert.Matches("colspan=\"[0-9]+\" rowspan=\"1[23]\"", chart.Item2));
            Assert.All(charts.Values, chart => Assert.True(File.Exists(chart.Item3)));
            using (System.Drawing.Image picture = System.Drawing.Image.FromFile(charts[0].Item3))
                Assert.Equal(260, picture.Height);
        }

        [Fact]
        public void ChartsOfAnXlsShowAtTheirAnchors()
        {
            // data/charts.xls: the workbook of Workbooks.ChartSheet, saved as Excel 97-2003 by LibreOffice
            Browser browser = new Browser(_site);
            browser.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "charts.xls"), right: "R29");
            Assert.Equal("", browser.Error());
            Dictionary<int, Tuple<int, string, string>> charts = Charts(browser);
            Assert.Equal(new[] { 0, 1, 2 }, charts.Keys.OrderBy(key => key));
            Assert.Equal(new[] { 1, 15, 1 }, new[] { charts[0].Item1, charts[1].Item1, charts[2].Item1 });
            Assert.All(charts.Values, chart => Assert.True(File.Exists(chart.Item3)));
        }
    
        /// <summary>The chart of the workbook's chart sheet, sheet 2, shown at A1 in the default size: its picture's file.</summary>
        private string ChartSheetPicture(string workbook)
        {
            Browser browser = new Browser(_site);
            browser.Load(workbook, sheet: "2", right: "H20");
            Assert.Equal("", browser.Error());
            Dictionary<int, Tuple<int, string, string>> charts = Charts(browser);
            Assert.Equal(new[] { 0 }, charts.Keys);
            Assert.Equal(0, charts[0].Item1);
            using (System.Drawing.Image picture = System.Drawing.Image.FromFile(charts[0].Item3))
                Assert.Equal(new[] { 480, 288 }, new[] { picture.Width, picture.Height });
            return charts[0].Item3;
        }

        /// <summary>The heights of the picture's bars: the counts of pixels in colour (neither white, black nor grey) of its columns of pixels.</summary>
        private static SortedSet<int> Bars(string file)
        {
            SortedSet<int> heights = new SortedSet<int>();
            using (System.Drawing.Bitmap picture = new System.Drawing.Bitmap(file))
                for (int x = 0; x < picture.Width; x++)
                {
                    int count = 0;
                    for (int y = 0; y < picture.Height; y++)
                    {
                        System.Drawing.Color pixel = picture.GetPixel(x, y);
                        if (pixel.R != pixel.G || pixel.G != pixel.B) count++;
                    }
                    if (count > 0) heights.Add(count);
                }
            return heights;
        }

        [Fact]
        public void AChartSheetShowsItsChart()
        {
            // the chart sheet's chart plots the costs of sheet "Data": in the .xls copy its ranges name that sheet by 3-D references
            SortedSet<int> bars = Bars(ChartSheetPicture(Workbooks.ChartSheet()));
            Assert.True(bars.Count >= 5, string.Join(" ", bars));
            Assert.Equal(bars, Bars(ChartSheetPicture(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "charts.xls"))));
        }
    }
}
