/*
 * Calls the grid's styling helpers directly, without the site, on one-cell GridViewRow objects
 * made by Row and on new EasyXLS styles and themes. Each test pins down one rule that the rendered
 * cell's CSS or colours depend on, checked through the exact strings or colours the helpers
 * return.
 */
using System.Drawing;
using System.Web.UI.WebControls;
using EasyXLS;
using EasyXLS.Themes;
using EasyXLSDemoApp.EasyXLSData;
using EasyXLSDemoApp.EasyXLSGrid;
using Xunit;

namespace EasyXLSGrid.Tests
{
    /// <summary>The rules a cell's look rests on: alignment, font attributes, empty styles and colour defaults.</summary>
    public class StyleRulesTests
    {
        /// <summary>
        /// A data row holding one cell of the given text; every helper below is asked about column
        /// 0.
        /// </summary>
        private static GridViewRow Row(string text)
        {
            GridViewRow row = new GridViewRow(0, 0, DataControlRowType.DataRow, DataControlRowState.Normal);
            row.Cells.Add(new TableCell { Text = text });
            return row;
        }

        [Fact]
        public void GeneralAlignmentFollowsTheDataType()
        {
            ExcelStyle general = new ExcelStyle();
            Assert.Equal("text-align:right;vertical-align:bottom;", EasyXLSGridBorder.SetAlignment(Row("5"), general, 0, "numeric"));
            Assert.Equal("text-align:right;vertical-align:bottom;", EasyXLSGridBorder.SetAlignment(Row("15/03/2026"), general, 0, "date"));
            Assert.Equal("text-align:left;vertical-align:bottom;", EasyXLSGridBorder.SetAlignment(Row("12"), general, 0, "string"));
            // With an empty data type the text decides: "12" is aligned right here, while with
            // type "string" the same text goes left.
            Assert.Equal("text-align:right;vertical-align:bottom;", EasyXLSGridBorder.SetAlignment(Row("12"), general, 0, ""));
            // An empty cell, written as &nbsp;, of type boolean goes left.
            Assert.Equal("text-align:left;vertical-align:bottom;", EasyXLSGridBorder.SetAlignment(Row("&nbsp;"), general, 0, "boolean"));
        }

        [Fact]
        public void FontAttributesWriteTheFontAndRedNegatives()
        {
            ExcelStyle style = new ExcelStyle();
            style.setBold(true);
            style.setForeground(Color.Blue);
            // The flag after the column index is off, so no red is added.
            string plain = EasyXLSGridBorder.SetFontAttributes(Row("1"), style, 0, false, new ExcelTheme());
            Assert.Equal("font-family: Calibri;font-size: 11pt;color: rgb(0,0,255);font-weight: bold;font-style: normal;white-space: nowrap;", plain);
            // Same style with the flag on and a negative value.
            string red = EasyXLSGridBorder.SetFontAttributes(Row("-1"), style, 0, true, new ExcelTheme());
            // the red comes after the font's colour, so it is the one that stands
            Assert.True(red.IndexOf("color: rgb(255,0,0);") > red.IndexOf("color: rgb(0,0,255);"));
        }

        [Fact]
        public void AStyleIsEmptyWithoutBordersMergeOrFill()
        {
            // A default CellStyleData and an ExcelStyle left at its defaults both count as empty.
            Assert.True(CellStyleData.IsEmptyStyleCell(new CellStyleData()));
            ExcelStyle style = new ExcelStyle();
            Assert.True(CellStyleData.IsEmptyStyleCell(new CellStyleData(style, "", 65, true, 21, null, "")));
            // Any one of a background, a border colour or a pattern colour is enough to make the
            // style not empty.
            ExcelStyle filled = new ExcelStyle();
            filled.setBackground(Color.Yellow);
            Assert.False(CellStyleData.IsEmptyStyleCell(new CellStyleData(filled, "", 65, true, 21, null, "")));
            ExcelStyle bordered = new ExcelStyle();
            bordered.setBottomColor_Border(Color.Black);
            Assert.False(CellStyleData.IsEmptyStyleCell(new CellStyleData(bordered, "", 65, true, 21, null, "")));
            CellStyleData patterned = new CellStyleData(style, "", 65, true, 21, null, "") { PatternColor = Color.White };
            Assert.False(CellStyleData.IsEmptyStyleCell(patterned));
        }

        [Fact]
        public void ColoursDefaultByTheirUseAndThemeColoursComeFromTheTheme()
        {
            ExcelTheme theme = new ExcelTheme();
            // With no theme colour and Color.Empty, the default depends on the use named last:
            // black text, white background and pattern, and no border colour.
            Assert.Equal(Color.Black, EasyXLSGridData.getObjectThemeVSNormalColor(null, Color.Empty, theme, "foreground"));
            Assert.Equal(Color.White, EasyXLSGridData.getObjectThemeVSNormalColor(null, Color.Empty, theme, "background"));
            Assert.Equal(Color.White, EasyXLSGridData.getObjectThemeVSNormalColor(null, Color.Empty, theme, "pattern"));
            Assert.Equal(Color.Empty, EasyXLSGridData.getObjectThemeVSNormalColor(null, Color.Empty, theme, "border"));
            // A given colour comes back unchanged when no theme colour is passed.
            Assert.Equal(Color.Red, EasyXLSGridData.getObjectThemeVSNormalColor(null, Color.Red, theme, "border"));
            // A theme colour takes precedence over the given Red, and its value is read from the
            // theme.
            Color accent = EasyXLSGridData.getObjectThemeVSNormalColor(new ThemeColor(4, 0), Color.Red, theme, "foreground");
            Assert.Equal(new[] { 0x4F, 0x81, 0xBD }, new[] { (int)accent.R, accent.G, accent.B });
        }
    }
}
