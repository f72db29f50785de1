using System.Collections.Generic;
using Xunit;

namespace EasyXLSGrid.Tests
{
    /// <summary>Cell appearance through the running site: styles, theme, merged cells, comments, rich text.</summary>
    [Collection("site")]
    public class AppearanceTests
    {
        private readonly Site _site;

        public AppearanceTests(Site site)
        {
            _site = site;
        }

        private Browser Load(bool xlsx)
        {
            Browser browser = new Browser(_site);
            browser.Load(Workbooks.Appearance(xlsx), right: "E37");
            Assert.Equal("", browser.Error());
            return browser;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CellsLookAsTheWorkbookSetsThem(bool xlsx)
        {
            List<List<string>> cells = Load(xlsx).CellTags();
            foreach (string part in new[] { "font-family: Courier New", "font-size: 14pt", "color: rgb(255,0,0)", "text-decoration: underline", "font-weight: bold", "font-style: italic" })
                Assert.Contains(part, cells[0][0]);
            Assert.Contains("text-decoration: line-through", cells[0][1]);
            Assert.Contains("background-color:#FFFF00", cells[0][2]);
            // the cell left of a fill takes the fill's colour as its right border
            Assert.Contains("border-right-color:rgb(255,255,0)", cells[0][1]);
            foreach (string part in new[] { "white-space: normal", "text-align:center", "vertical-align:top" })
                Assert.Contains(part, cells[0][3]);
            if (xlsx)
            {
                Assert.Contains("font-family: Calibri", cells[0][4]);
                Assert.Contains("color: rgb(149,179,215)", cells[0][4]);
            }
            string[] borders =
            {
                "solid; border-left-width: 1px", "solid; border-left-width: 2px", "dashed; border-left-width: 2px", "dotted; border-left-width: 2px",
                "solid; border-left-width: 3px", "double; border-left-width: 3px", "dotted; border-left-width: 1px", "dashed; border-left-width: 3px",
                "dashed; border-left-width: 2px", "dashed; border-left-width: 3px", "dashed; border-left-width: 2px", "dashed; border-left-width: 3px",
                "dashed; border-left-width: 3px"
            };
            for (int i = 0; i < borders.Length; i++)
            {
                Assert.Contains("border-left-color:rgb(0,0,255)", cells[2 * i + 2][1]);
                Assert.Contains("border-left-style:" + borders[i], cells[2 * i + 2][1]);
            }
            Assert.Contains("background-color:#CCFFCC", cells[36][0]);
            Assert.Contains("background-color:#CCFFCC", cells[36][1]);
        }

        [Fact]
        public void AMergedRangeIsOneCell()
        {
            Browser browser = Load(true);
            Assert.Contains("colspan=\"3\" rowspan=\"2\"", browser.CellTags()[30][0]);
            Assert.Equal("merged", browser.Grid()[30][0]);
            Assert.Equal(3, browser.CellTags()[30].Count);
            Assert.Equal(2, browser.CellTags()[31].Count);
        }

        [Fact]
        public void ACommentShowsAsATooltip()
        {
            Browser browser = Load(false);
            Assert.Contains("class=\"tdComment\"", browser.CellTags()[33][0]);
            Assert.Contains("comment.gif", browser.CellTags()[33][0]);
            // the comment's font name holds quotes and brackets: it stays inside the style
            Assert.Matches("commented<div class='tooltip' style='[^']*font-family:Arial&#39;&gt;&lt;i&gt;;[^']*'>a note</div>", browser.Html);
        }

        [Fact]
        public void RichTextShowsItsRuns()
        {
            Browser browser = Load(true);
            Assert.Matches("<div><span style=\"color:rgb\\(255,0,0\\);[^\"]*font-size:11pt[^\"]*\">red</span>.*<span style=\"color:rgb\\(0,0,255\\);[^\"]*font-weight:bold[^\"]*\">blue</span></div>", browser.Html);
        }
    }
}
