/*
 * Runs the viewer's end-to-end tests against the one shared Site, each test with a new Browser and
 * so a new server session. Workbooks builds each workbook on the fly, and Browser.Load uploads it.
 * Each result is read back from the grid, the pager labels, the error label or the session's
 * folder on disk. Pager and PrintLink pull the pager texts and the print URL out of the current
 * page for the tests that page through results or print them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace EasyXLSGrid.Tests
{
    /// <summary>The viewer's jobs, driven through the running site as a browser drives them.</summary>
    [Collection("site")]
    public class ViewerTests
    {
        private readonly Site _site;

        /// <summary>
        /// xUnit passes in the collection's shared Site.
        /// </summary>
        public ViewerTests(Site site)
        {
            _site = site;
        }

        [Fact]
        public void OpenTheViewer()
        {
            Browser browser = new Browser(_site);
            string html = browser.Get();
            foreach (string field in new[] { "txtBoxFileUrl", "txtSheetNo", "txtLeftCorner", "txtRightCorner", "cbShowPopulated", "cbHideGridlines", "lbnSaveURL" })
                Assert.Contains("id=\"" + field + "\"", html);
            Assert.Contains("multipart/form-data", html);
            // Before any load the page shows neither the grid nor the pager.
            Assert.DoesNotContain("id=\"grvEasyXLSGrid\"", html);
            Assert.DoesNotContain("ucPager", html);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ViewARange(bool xlsx)
        {
            Browser browser = new Browser(_site);
            // F4 limits the range to the first four rows and leaves the hidden column G outside
            // it.
            browser.Load(Workbooks.Values(xlsx), right: "F4");
            List<List<string>> grid = browser.Grid();
            Assert.Equal("", browser.Error());
            // The formula B1*2+SUM(B2:B3) gives 1234.5*2 + 1 + 2 = 2472, shown in its one-decimal
            // format; the date follows its day-first format.
            Assert.Equal(new[] { "Name", "1,234.50", "25%", "15/03/2026", "2472.0", "-5" }, grid[0]);
            // A1:F4 spans four rows, but the third is hidden, so three rows come back and the last
            // one holds "last".
            Assert.Equal(3, grid.Count);
            Assert.Equal("last", grid[2][0]);
            // The -5 cell's format has a [Red] section for negatives, so its cell tag carries red.
            Assert.Contains("color: rgb(255,0,0)", browser.CellTags()[0][5]);
        }
    
        private static string Pager(Browser browser)
        {
            List<string> shown = new List<string>();
            foreach (string label in new[] { "lblFirstDisplay", "lblLastDisplay", "lblTotalNoRecords", "lblPageNo" })
                shown.Add(System.Text.RegularExpressions.Regex.Match(browser.Html, "id=\"ucPager_" + label + "\">([^<]*)<").Groups[1].Value);
            // Gives first row shown, last row shown, total rows and page count, for example "1 50
            // 120 3".
            return string.Join(" ", shown);
        }

        [Fact]
        public void PageThroughARange()
        {
            Browser browser = new Browser(_site);
            browser.Load(Workbooks.Rows(120), right: "A120");
            Assert.Equal(50, browser.Grid().Count);
            // 120 rows at 50 a page make three pages, and the last page holds rows 101 to 120.
            Assert.Equal("1 50 120 3", Pager(browser));

            browser.PostBack("ucPager$lbnNext");
            Assert.Equal("row 51", browser.Grid()[0][0]);
            Assert.Equal("51 100 120 3", Pager(browser));

            browser.PostBack("ucPager$lbnLast");
            Assert.Equal(new[] { "row 101", "row 120" }, new[] { browser.Grid()[0][0], browser.Grid().Last()[0] });
            Assert.Equal("101 120 120 3", Pager(browser));

            browser.PostBack("ucPager$lbnPrevious");
            Assert.Equal("row 51", browser.Grid()[0][0]);

            browser.PostBack("ucPager$lbnFirst");
            Assert.Equal("row 1", browser.Grid()[0][0]);

            Dictionary<string, string> fields = browser.Fields();
            fields["ucPager$ddlPagerPage"] = "3";
            // The new page number is posted with the list itself as the event target.
            browser.PostBack("ucPager$ddlPagerPage", fields);
            Assert.Equal("row 101", browser.Grid()[0][0]);

            fields = browser.Fields();
            fields["ucPager$ddlPagerRecordsPerPage"] = "25";
            browser.PostBack("ucPager$ddlPagerRecordsPerPage", fields);
            Assert.Equal(25, browser.Grid().Count);
            // At 25 rows a page, 120 rows round up to five pages, and the view starts again at the
            // first row.
            Assert.Equal("1 25 120 5", Pager(browser));
        }

        [Fact]
        public void ShowOnlyPopulated()
        {
            Browser browser = new Browser(_site);
            string book = Workbooks.Values(true);
            browser.Load(book, right: "H10", showPopulated: true);
            // Only used rows 1, 2 and 4 remain in A1:H10, because row 3 is hidden.
            Assert.Equal(3, browser.Grid().Count);
            Assert.Equal(7, browser.Grid()[0].Count);

            browser.Load(book, right: "H10");
            // Without the option, all ten rows of the range show except the hidden third.
            Assert.Equal(9, browser.Grid().Count);
            Assert.Equal(8, browser.Grid()[0].Count);

            // a range past the last used row holds no rows: the pager has no next or last page
            browser.Load(book, left: "A20", right: "H30", showPopulated: true);
            Assert.Empty(browser.Grid());
            Assert.DoesNotMatch("id=\"ucPager_lbn(Next|Last)\"[^>]*href", browser.Html);
        }

        [Fact]
        public void Mistakes()
        {
            Browser browser = new Browser(_site);
            string book = Workbooks.Values(true);
            string text = Path.Combine(Path.GetTempPath(), "notes.txt");
            File.WriteAllText(text, "not a workbook");

            browser.Load(text);
            Assert.Equal("Please select only xls or xlsx files ! ", browser.Error());
            // a file of another type is not kept in the served folder
            Assert.False(File.Exists(Path.Combine(Site.SessionFolder("EasyXLSFile", browser.Session), "notes.txt")));
            browser.Load(book, right: "");
            Assert.Equal("Please insert all 4 relevant values !", browser.Error());
            browser.Load(book, sheet: "one");
            Assert.Equal("Please insert a valid number for the Sheet Number.", browser.Error());
            // The Values workbook has a single sheet, so sheet 2 does not exist.
            browser.Load(book, sheet: "2");
            Assert.Equal("Please provide an existing Sheet Number.", browser.Error());
            browser.Load(book, left: "1A");
            Assert.StartsWith("Please review your settings above.", browser.Error());

            // After the mistakes, a correct load in the same session clears the error and shows
            // the grid.
            browser.Load(book, right: "F4");
            Assert.Equal("", browser.Error());
            Assert.Equal("Name", browser.Grid()[0][0]);
        }

        [Fact]
        public void FilesPerSession()
        {
            Browser browser = new Browser(_site);
            // A session folder made to look old by setting its last write time three days back.
            string expired = Site.SessionFolder("EasyXLSFile", "expired-session");
            Directory.CreateDirectory(expired);
            Directory.SetLastWriteTime(expired, DateTime.Now.AddDays(-3));

            browser.Load(Workbooks.Rows(3));
            string folder = Site.SessionFolder("EasyXLSFile", browser.Session);
            // One load leaves exactly one file in this session's folder, and by then the old
            // folder has been removed.
            Assert.Single(Directory.GetFiles(folder));
            Assert.False(Directory.Exists(expired));

            string second = Workbooks.Rows(4, xlsx: false);
            browser.Load(second);
            // The second load replaces the first file rather than adding to it, so only the .xls
            // name is left.
            Assert.Equal(new[] { Path.GetFileName(second) }, Directory.GetFiles(folder).Select(Path.GetFileName));
        }
    
        private static string PrintLink(Browser browser)
        {
            System.Text.RegularExpressions.Match link = System.Text.RegularExpressions.Regex.Match(browser.Html, "<a id=\"lnkPrint\" target=\"_blank\" href=\"([^\"]*)\"");
            Assert.True(link.Success, "no print link");
            // The href is HTML-decoded and resolved against the site's URL, as a browser resolves
            // a relative link.
            return new Uri(new Uri(browser.Url), System.Net.WebUtility.HtmlDecode(link.Groups[1].Value)).ToString();
        }

        [Fact]
        public void HideGridlines()
        {
            Browser browser = new Browser(_site);
            browser.Load(Workbooks.Rows(120), right: "A120", hideGridlines: true);
            // With gridlines hidden, the whole range shows on one page: all 120 rows and no pager.
            Assert.Equal(120, browser.Grid().Count);
            Assert.Contains("class=\"table_DASH\"", browser.Html);
            Assert.All(browser.CellTags(), row => Assert.Contains("class=\"table_td_DASH\"", row[0]));
            Assert.DoesNotContain("ucPager", browser.Html);

            // The print page keeps the dashed style of the page it was opened from.
            browser.Get(PrintLink(browser));
            Assert.Contains("class=\"table_DASH\"", browser.Html);
            Assert.Equal(120, browser.Grid().Count);
        }

        [Fact]
        public void PrintTheCurrentPage()
        {
            Browser browser = new Browser(_site);
            browser.Load(Workbooks.Rows(120), right: "A120");
            // Moves to the second page, so the print can be checked against rows 51 to 100.
            browser.PostBack("ucPager$lbnNext");

            // the link opens in the same browser, so in the same session
            string link = PrintLink(browser);
            browser.Get(link);
            Assert.Equal("", browser.Error());
            Assert.Equal(50, browser.Grid().Count);
            Assert.Equal("row 51", browser.Grid()[0][0]);
            Assert.DoesNotContain("ucPager", browser.Html);
            Assert.DoesNotContain("lnkPrint", browser.Html);
            // The printed page's scroll div carries no overflow style.
            Assert.DoesNotContain("overflow", System.Text.RegularExpressions.Regex.Match(browser.Html, "<div id=\"divScroll\"[^>]*>").Value);

            // another session does not read this session's file
            Browser other = new Browser(_site);
            // A new Browser has its own cookie container and so its own session.
            other.Get(link);
            Assert.NotEqual("", other.Error());
            Assert.Empty(other.Grid());
        }
    }
}
