using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace EasyXLSGrid.Tests
{
    /// <summary>Pictures through the running site.</summary>
    [Collection("site")]
    public class PictureTests
    {
        private readonly Site _site;

        public PictureTests(Site site)
        {
            _site = site;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PicturesShowAtTheirAnchors(bool xlsx)
        {
            Browser browser = new Browser(_site);
            browser.Load(Workbooks.Pictures(xlsx), right: "H10");
            Assert.Equal("", browser.Error());
            string folder = Site.SessionFolder("EasyXLSImage", browser.Session);
            MatchCollection images = Regex.Matches(browser.Html, "<td([^>]*)><img id=\"[^\"]*\" src=\"\\.\\./EasyXLSImage/" + browser.Session + "/(Image[0-9]_[0-9]+\\.png)\"");
            Assert.Equal(2, images.Count);
            foreach (Match image in images)
                Assert.True(File.Exists(Path.Combine(folder, image.Groups[2].Value)));
            // the PNG covers B2:C5 (2 columns, 4 rows) from the grid's second row, the JPEG E3:F6 from its third
            Assert.Contains("colspan=\"2\" rowspan=\"4\"", images[0].Groups[1].Value);
            Assert.Contains("colspan=\"2\" rowspan=\"4\"", images[1].Groups[1].Value);
            string[] rows = Regex.Split(browser.Html, "<tr");
            Assert.Contains("row 2", rows.First(row => row.Contains("/Image0_")));
            Assert.Contains("row 3", rows.First(row => row.Contains("/Image1_")));

            browser.Load(Workbooks.Rows(3));
            Assert.Empty(Directory.GetFiles(folder, "Image*"));
        }
    }
}
