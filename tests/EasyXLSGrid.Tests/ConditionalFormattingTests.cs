using System.Collections.Generic;
using Xunit;

namespace EasyXLSGrid.Tests
{
    /// <summary>Conditional formatting through the running site.</summary>
    [Collection("site")]
    public class ConditionalFormattingTests
    {
        private readonly Site _site;

        public ConditionalFormattingTests(Site site)
        {
            _site = site;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CellsMeetingARuleTakeItsFormat(bool xlsx)
        {
            Browser browser = new Browser(_site);
            browser.Load(Workbooks.ConditionalFormats(xlsx), right: "K4");
            Assert.Equal("", browser.Error());
            List<List<string>> cells = browser.CellTags();
            // per rule (columns B to J; J has two formula rules), which of the values 5, 10 and 15 meet it
            string[] matches = { "010", "101", "010", "101", "001", "100", "011", "110", "111" };
            for (int rule = 0; rule < matches.Length; rule++)
                for (int row = 0; row < 3; row++)
                {
                    string cell = cells[row + 1][rule + 1];
                    bool formatted = cell.Contains("background-color:#FF0000");
                    Assert.True(formatted == (matches[rule][row] == '1'), "rule " + rule + ", row " + row + ": " + cell);
                    Assert.Equal(formatted, cell.Contains("color: rgb(0,0,255)") && cell.Contains("font-weight: bold"));
                    Assert.Equal(formatted, cell.Contains("border-bottom-color:rgb(0,128,0)"));
                }
            Assert.Equal("Rules", browser.Grid()[0][0]);
        }
    }
}
