/*
 * Turns EasyXLS cell styles into inline CSS strings for the cells of an ASP.NET GridView that
 * shows a worksheet. SetBorderColorStyle resolves each side's colour, using the theme colour first
 * and the plain colour otherwise, and maps each border code to a CSS style and width through
 * GetTheBorderStyle. Besides returning the cell's own border declarations, it appends right-border
 * or bottom-border declarations to the cell on its left and the cell above, either directly or
 * through CheckLeftCell and CheckTopCell. Every write into a neighbour's style attribute goes
 * through RemoveRepeatedStyles, so a later declaration of a property replaces an earlier one.
 * Neighbour styles are read from dtStyles, whose cells hold CellStyleData; grid indexes are
 * shifted by rowOnTable and mergeCellsNo to reach them. SetAlignment and SetFontAttributes build
 * the alignment and font parts from the same style object.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using EasyXLS;
using System.Data;
using System.Web.UI;
using System.Drawing;
using System.Linq;

namespace EasyXLSDemoApp.EasyXLSData
{
    /// <summary>
    /// Has no fields and every member is static, so each call works only on the grid, row, style
    /// and tables passed to it.
    /// </summary>
    public class EasyXLSGridBorder
    {
        /// <summary>
        /// Resolves a border colour. A theme colour, when present, is looked up in excelTheme and
        /// wins over the plain colour. Without a theme colour the plain colour is used, and an
        /// empty plain colour becomes black, so this path never returns Color.Empty for a border
        /// that is drawn.
        /// </summary>
        public static Color getObjectThemeVSNormalColor(EasyXLS.Themes.ThemeColor themeColor, Color color, EasyXLS.Themes.ExcelTheme excelTheme)
        {
            Color defaultColor = Color.Black;

            Color currentColor = defaultColor;

            if (themeColor == null)
            {
                currentColor = color;
                //special case;
                if (currentColor.IsEmpty)
                    currentColor = defaultColor;
            }
            else
            {
                currentColor = themeColor.getColorForTheme(excelTheme);
            }

            return currentColor;
        }

        /// <summary>
        /// Applies the same theme-first rule as getObjectThemeVSNormalColor but has no black
        /// fallback. An empty plain colour stays Color.Empty, and the border code treats that as
        /// "no fill": it then skips every fill-coloured edge.
        /// </summary>
        public static Color getFillBorderThemeVSNormalColor(EasyXLS.Themes.ThemeColor themeColor, Color color, EasyXLS.Themes.ExcelTheme excelTheme)
        {

            Color currentColor = Color.Empty;
            if (themeColor == null)
            {
                currentColor = color;
            }
            else
            {
                currentColor = themeColor.getColorForTheme(excelTheme);

            }

            return currentColor;
        }

        /// <summary>
        /// Mono's style parser refuses a CSS property given twice: the last one stands, as in the browser.
        /// </summary>
        /// <param name="style">the cell's style, as the grid builds it.</param>
        /// <returns>the style with each property once.</returns>
        public static String RemoveRepeatedStyles(String style)
        {
            // Splits on ';' and drops pieces without ':' (such as the empty tail). It groups the
            // rest by lower-cased, trimmed property name and keeps the last piece of each group,
            // in the order each property first appears. Example: "color:red;width:1px;Color:blue;"
            // gives "Color:blue;width:1px;". Every caller appends text to its string first, so the
            // input is never null here.
            return String.Join(";", style.Split(';').Where(p => p.Contains(":")).GroupBy(p => p.Split(':')[0].Trim().ToLower()).Select(g => g.Last())) + ";";
        }

        /// <summary>
        /// Returns the text that follows "border-&lt;placement&gt;-style:". For every code except 0
        /// the text carries its own "; border-&lt;placement&gt;-width: Npx" declaration, and the
        /// caller's trailing ';' closes it. Example: (2, "left") gives "solid; border-left-width:
        /// 2px", which makes "border-left-style:solid; border-left-width: 2px;".
        /// </summary>
        private static String GetTheBorderStyle(int styleBorder, String placement)
        {
            String borderStyle = "";
            switch (styleBorder)
            {
                // Code 0 yields a bare style with no width declaration.
                case 0:
                    borderStyle = "solid";
                    break;
                case 1:
                    borderStyle = "solid" + "; border-" + placement + "-width: 1px";
                    break;
                case 2:
                    borderStyle = "solid" + "; border-" + placement + "-width: 2px";
                    break;
                // Codes 3, 9 and 11 produce the same output, dashed at 2px; code 8 and every
                // unlisted code, negatives included, produce dashed at 3px.
                case 3:
                    borderStyle = "dashed" + "; border-" + placement + "-width: 2px";
                    break;
                case 8:
                    borderStyle = "dashed" + "; border-" + placement + "-width: 3px";
                    break;
                case 9:
                    borderStyle = "dashed" + "; border-" + placement + "-width: 2px";
                    break;
                case 11:
                    borderStyle = "dashed" + "; border-" + placement + "-width: 2px";
                    break;
                case 4:
                    borderStyle = "dotted" + "; border-" + placement + "-width: 2px";
                    break;
                case 7:
                    borderStyle = "dotted" + "; border-" + placement + "-width: 1px";
                    break;
                case 5:
                    borderStyle = "solid" + "; border-" + placement + "-width: 3px";
                    break;
                case 6:
                    borderStyle = "double" + "; border-" + placement + "-width: 3px";
                    break;
                default:
                    borderStyle = "dashed" + "; border-" + placement + "-width: 3px";
                    break;
            }

            return borderStyle;
        }

        /// <summary>
        /// Returns this cell's border declarations. As a side effect it edits the style attribute
        /// of grRow.Cells[cellIdx-1] and of a cell in grvXLS.Rows[rowNo-1], so those cells must
        /// already be in the grid. The first branch serves cells with thisMergeCol and thisMergeRow
        /// both ≤ 0; the other branch reads every side from dtStyles. A side with code 0 gets a 1px
        /// solid edge in the fill colour when the cell has a fill, and nothing otherwise, so the
        /// result can be empty.
        /// </summary>
        public static String SetBorderColorStyle(GridView grvXLS, GridViewRow grRow, ExcelStyle style, ExcelStyle beforeMergeStyle,
            int cellIdx, int rowNo, int rowOnTable, int mergeCellsNo, int thisMergeCol, int thisMergeRow, DataTable dtStyles, int rowMergeCell,
            Dictionary<int, List<EasyXLSGridData.CellSpan>> rowMergedCells, EasyXLS.Themes.ExcelTheme xlsTheme)
        {
            String borderStyles = "";

            // Left, top and bottom codes come from beforeMergeStyle, while the right code comes
            // from style; the colours below follow the same split.
            int styleBorderLeft = beforeMergeStyle.getLeftStyle_Border();
            int styleBorderRight = style.getRightStyle_Border();
            int styleBorderTop = beforeMergeStyle.getTopStyle_Border();
            int styleBorderBottom = beforeMergeStyle.getBottomStyle_Border();


            if (thisMergeCol <= 0 && thisMergeRow <= 0)
            {
                Color colorLeftBorderOri = beforeMergeStyle.getLeftColor_Border();
                EasyXLS.Themes.ThemeColor themeLeftBorder = beforeMergeStyle.getLeftThemeColor_Border();
                Color colorLeftBorder = getObjectThemeVSNormalColor(themeLeftBorder, colorLeftBorderOri, xlsTheme);

                Color colorRightBorderOri = style.getRightColor_Border();
                EasyXLS.Themes.ThemeColor themeRightBorder = style.getRightThemeColor_Border();
                Color colorRightBorder = getObjectThemeVSNormalColor(themeRightBorder, colorRightBorderOri, xlsTheme);

                Color colorTopBorderOri = beforeMergeStyle.getTopColor_Border();
                EasyXLS.Themes.ThemeColor themeTopBorder = beforeMergeStyle.getTopThemeColor_Border();
                Color colorTopBorder = getObjectThemeVSNormalColor(themeTopBorder, colorTopBorderOri, xlsTheme);

                Color colorBottomBorderOri = beforeMergeStyle.getBottomColor_Border();
                EasyXLS.Themes.ThemeColor themeBottomBorder = beforeMergeStyle.getBottomThemeColor_Border();
                Color colorBottomBorder = getObjectThemeVSNormalColor(themeBottomBorder, colorBottomBorderOri, xlsTheme);

                // This fill colour may be Color.Empty, which switches off every fill-coloured edge
                // below.
                Color backColor = getFillBorderThemeVSNormalColor(style.getBackgroundThemeColor(), style.getBackground(), xlsTheme);

                String borderStyleLeft = GetTheBorderStyle(styleBorderLeft, "left");
                String borderStyleRight = GetTheBorderStyle(styleBorderRight, "right");
                String borderStyleTop = GetTheBorderStyle(styleBorderTop, "top");
                String borderStyleBottom = GetTheBorderStyle(styleBorderBottom, "bottom");

                // When this cell draws a left border and has a left neighbour, the neighbour's
                // right side gets the same colour and code (placement "right"), so the shared edge
                // matches from both sides.
                if (cellIdx > 0 && styleBorderLeft != 0)
                {
                    CheckLeftCell(grvXLS, grRow, rowNo, cellIdx - 1, rowOnTable, mergeCellsNo, colorLeftBorder, GetTheBorderStyle(beforeMergeStyle.getLeftStyle_Border(),"right"), thisMergeRow, thisMergeCol, dtStyles, xlsTheme);
                }
                else
                {
                    if (styleBorderLeft == 0 && !backColor.IsEmpty)
                    {
                        if (cellIdx > 0)
                        {
                            

                            // dtStyles is indexed by table row rowNo+rowOnTable and by grid column
                            // shifted by mergeCellsNo-thisMergeCol. Example: cellIdx 3,
                            // mergeCellsNo 2 and thisMergeCol 0 read column 4 for the left
                            // neighbour.
                            ExcelStyle dtCellStyleGrow = ((EasyXLSDemoApp.EasyXLSGrid.CellStyleData)(dtStyles.Rows[rowNo + rowOnTable][cellIdx - 1 + mergeCellsNo - thisMergeCol])).XlsStyle;
                            if (dtCellStyleGrow != null)
                            {
                                // Only a neighbour without its own right border gets the
                                // fill-coloured edge. RemoveRepeatedStyles then lets it replace
                                // any earlier border-right-color, style or width on that cell.
                                if (dtCellStyleGrow.getRightStyle_Border() == 0)
                                {
                                    String style1 = grRow.Cells[cellIdx - 1].Attributes["style"];
                                    style1 += "border-right-color:rgb(" + backColor.R + "," + backColor.G + "," + backColor.B + ")" +
                                        ";" +
                                       "border-right-style:" +
                                        GetTheBorderStyle(1, "right") +
                                        ";";
                                    grRow.Cells[cellIdx - 1].Attributes["style"] = RemoveRepeatedStyles(style1);
                                }
                            }
                        }

                    }
                }
                // rowMergedCells is read with its indexer, so it must hold an entry for rowNo-1
                // whenever the top border is set.
                if (rowNo > 0 && styleBorderTop != 0)
                {
                    CheckTopCell(grvXLS, rowNo - 1, cellIdx, rowOnTable, mergeCellsNo, colorTopBorder, GetTheBorderStyle(beforeMergeStyle.getTopStyle_Border(),"bottom"),thisMergeCol, dtStyles,  rowMergedCells[rowNo - 1], xlsTheme);
                }
                else
                {
                    if (styleBorderTop == 0 && !backColor.IsEmpty)
                    {

                        if (rowNo > 0)
                        {
                        
                            // The row above and its cell at cellIdx must exist in the grid before
                            // that cell's style is read.
                            if (rowNo - 1 < grvXLS.Rows.Count)
                            {
                                if (cellIdx < grvXLS.Rows[rowNo - 1].Cells.Count)
                                {

                                    ExcelStyle dtCellStyleGrow = ((EasyXLSDemoApp.EasyXLSGrid.CellStyleData)(dtStyles.Rows[rowNo + rowOnTable - 1][cellIdx + mergeCellsNo - thisMergeCol])).XlsStyle;
                                    if (dtCellStyleGrow != null)
                                    {
                                        String style1 = grvXLS.Rows[rowNo - 1].Cells[cellIdx].Attributes["style"];

                                        // A cell above that has no style attribute yet is left
                                        // untouched.
                                        if (style1 != null)
                                        {
                                            if (dtCellStyleGrow.getBottomStyle_Border() == 0)
                                            {
                                                // Unlike the left-neighbour path, a cell above that
                                                // already carries any border-bottom text keeps it;
                                                // the fill edge is added only where there is none.
                                                if (!style1.Contains("border-bottom"))
                                                {
                                                    
                                                    style1 += "border-bottom-color:rgb(" + backColor.R + "," + backColor.G + "," + backColor.B + ")" +
                                                        ";" +
                                                        "border-bottom-style:" +
                                                        GetTheBorderStyle(1, "bottom") +
                                                        ";";
                                                    grvXLS.Rows[rowNo - 1].Cells[cellIdx].Attributes["style"] = RemoveRepeatedStyles(style1);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

                // A side with a set code uses the resolved colour and the mapped style. Example:
                // left code 2 with colour rgb(255,0,0) appends
                // "border-left-color:rgb(255,0,0);border-left-style:solid; border-left-width:
                // 2px;".
                if (styleBorderLeft != 0)
                {
                    borderStyles += "border-left-color:rgb(" + colorLeftBorder.R + "," + colorLeftBorder.G + "," + colorLeftBorder.B + ")" +
                        ";" +
                       "border-left-style:" +
                        borderStyleLeft +
                        ";";
                }
                else
                {

                    if (!backColor.IsEmpty)
                    {
                        borderStyles += "border-left-color:rgb(" + backColor.R + "," + backColor.G + "," + backColor.B + ")" +
                            ";" +
                            "border-left-style:" +
                            GetTheBorderStyle(1, "left") +
                            ";";
                    }
                }

                // The right side follows the same rule, with its code and colour taken from style
                // rather than beforeMergeStyle.
                if (styleBorderRight != 0)
                {
                    borderStyles += "border-right-color:rgb(" + colorRightBorder.R + "," + colorRightBorder.G + "," + colorRightBorder.B + ")" +
                        ";" +
                        "border-right-style:" +
                        borderStyleRight +
                        ";";
                }
                else
                {
                    if (!backColor.IsEmpty)
                    {
                        borderStyles += "border-right-color:rgb(" + backColor.R + "," + backColor.G + "," + backColor.B + ")" +
                            ";" +
                            "border-right-style:" +
                            GetTheBorderStyle(1, "right") +
                            ";";
                    }
                }
                if (styleBorderTop != 0)
                {
                    borderStyles += "border-top-color:rgb(" + colorTopBorder.R + "," + colorTopBorder.G + "," + colorTopBorder.B + ")" +
                        ";" +
                        "border-top-style:" +
                        borderStyleTop +
                        ";";
                }
                else
                {
                    if (!backColor.IsEmpty)
                    {
                        borderStyles += "border-top-color:rgb(" + backColor.R + "," + backColor.G + "," + backColor.B + ")" +
                            ";" +
                            "border-top-style:" +
                            GetTheBorderStyle(1, "top") +
                            ";";
                    }
                }
                if (styleBorderBottom != 0)
                {
                    borderStyles += "border-bottom-color:rgb(" + colorBottomBorder.R + "," + colorBottomBorder.G + "," + colorBottomBorder.B + ")" +
                        ";" +
                        "border-bottom-style:" +
                        borderStyleBottom +
                        ";";
                }
                else
                {
                    if (!backColor.IsEmpty)
                    {
                        borderStyles += "border-bottom-color:rgb(" + backColor.R + "," + backColor.G + "," + backColor.B + ")" +
                            ";" +
                            "border-bottom-style:" +
                            GetTheBorderStyle(1, "bottom") +
                            ";";
                    }
                }
            }
            else
            {
                // When rowMergeCell > 0, both merge offsets are reset to 0, so every dtStyles
                // lookup below uses the cell's own row and the column cellIdx+mergeCellsNo.
                if (rowMergeCell > 0)
                {
                    thisMergeCol = 0;
                    thisMergeRow = 0;
                }
                // Row rowNo+rowOnTable+thisMergeRow and column cellIdx+mergeCellsNo-thisMergeCol
                // must lie inside dtStyles; otherwise nothing is appended and the method returns
                // an empty string.
                if (dtStyles.Rows.Count > rowNo + rowOnTable + thisMergeRow && rowNo + rowOnTable + thisMergeRow >= 0)
                {
                    if (dtStyles.Columns.Count > cellIdx + mergeCellsNo - thisMergeCol && cellIdx + mergeCellsNo - thisMergeCol >= 0)
                    {
                        // Left and top are read from the column shifted back by thisMergeCol,
                        // right from column cellIdx+mergeCellsNo, and bottom from that column
                        // thisMergeRow rows down. Example: row 5, cellIdx 2, mergeCellsNo 3,
                        // thisMergeCol 2 and thisMergeRow 1 read left/top from (5,3), right from
                        // (5,5) and bottom from (6,5).
                        ExcelStyle dtCellStyle = ((EasyXLSDemoApp.EasyXLSGrid.CellStyleData)(dtStyles.Rows[rowNo + rowOnTable][cellIdx + mergeCellsNo - thisMergeCol])).XlsStyle;
                        ExcelStyle dtCellStyleRight = ((EasyXLSDemoApp.EasyXLSGrid.CellStyleData)(dtStyles.Rows[rowNo + rowOnTable][cellIdx + mergeCellsNo])).XlsStyle;
                        ExcelStyle dtCellStyleBottom = ((EasyXLSDemoApp.EasyXLSGrid.CellStyleData)(dtStyles.Rows[rowNo + rowOnTable + thisMergeRow][cellIdx + mergeCellsNo])).XlsStyle;

                        Color colorLeftBorderOri = dtCellStyle.getLeftColor_Border();
                        EasyXLS.Themes.ThemeColor themeLeftBorder = dtCellStyle.getLeftThemeColor_Border();
                        Color colorLeftBorder = getObjectThemeVSNormalColor(themeLeftBorder, colorLeftBorderOri, xlsTheme);

                        Color colorRightBorderOri = dtCellStyleRight.getRightColor_Border();
                        EasyXLS.Themes.ThemeColor themeRightBorder = dtCellStyleRight.getRightThemeColor_Border();
                        Color colorRightBorder = getObjectThemeVSNormalColor(themeRightBorder, colorRightBorderOri, xlsTheme);

                        Color colorTopBorderOri = dtCellStyle.getTopColor_Border();
                        EasyXLS.Themes.ThemeColor themeTopBorder = dtCellStyle.getTopThemeColor_Border();
                        Color colorTopBorder = getObjectThemeVSNormalColor(themeTopBorder, colorTopBorderOri, xlsTheme);

                        Color colorBottomBorderOri = dtCellStyleBottom.getBottomColor_Border();
                        EasyXLS.Themes.ThemeColor themeBottomBorder = dtCellStyleBottom.getBottomThemeColor_Border();
                        Color colorBottomBorder = getObjectThemeVSNormalColor(themeBottomBorder, colorBottomBorderOri, xlsTheme);

                        Color backColor = getFillBorderThemeVSNormalColor(style.getBackgroundThemeColor(), style.getBackground(), xlsTheme);

                        // The upper neighbour is updated when this span's top style, read from
                        // dtStyles, has a border.
                        if (rowNo > 0 && dtCellStyle.getTopStyle_Border() != 0)
                        {
                            CheckTopCell(grvXLS, rowNo - 1, cellIdx, rowOnTable, mergeCellsNo, colorTopBorder, GetTheBorderStyle(dtCellStyle.getTopStyle_Border(), "bottom"), thisMergeCol, dtStyles, rowMergedCells[rowNo - 1], xlsTheme);

                        }
                        else
                        {
                            // The fill fallback tests beforeMergeStyle's top code, while the test
                            // above used dtCellStyle's top code.
                            if (beforeMergeStyle.getTopStyle_Border() == 0 && !backColor.IsEmpty)
                            {
                                //border missing, must complete

                                if (rowNo > 0)
                                {
                                        // The style of the cell above uses the same shifted column
                                        // as dtCellStyle, one table row higher.
                                        ExcelStyle dtCellStyleGrow = ((EasyXLSDemoApp.EasyXLSGrid.CellStyleData)
                                            (dtStyles.Rows[rowNo + rowOnTable - 1][cellIdx + mergeCellsNo - thisMergeCol])).XlsStyle;
                                        if (dtCellStyleGrow != null)
                                        {
                                            if (dtCellStyleGrow.getBottomStyle_Border() == 0)
                                            {
                                                String style1 = "";
                                                // When the grid cell above spans several rows, the
                                                // edge is written to grid cell
                                                // cellIdx+mergeCellsNo-thisMergeCol instead of
                                                // cellIdx. Example: cellIdx 2, mergeCellsNo 1 and
                                                // thisMergeCol 0 write to cell 3.
                                                if (grvXLS.Rows[rowNo - 1].Cells[cellIdx].RowSpan > 1)
                                                {
                                                    style1 = grvXLS.Rows[rowNo - 1].Cells[cellIdx + mergeCellsNo - thisMergeCol].Attributes["style"];
                                                    style1 += "border-bottom-color:rgb(" + backColor.R + "," + backColor.G + "," + backColor.B + ")" +
                                                        ";" +
                                                        "border-bottom-style:" +
                                                        GetTheBorderStyle(1, "bottom") +
                                                        ";";
                                                    grvXLS.Rows[rowNo - 1].Cells[cellIdx + mergeCellsNo - thisMergeCol].Attributes["style"] = RemoveRepeatedStyles(style1);
                                                }
                                                else
                                                {
                                                    style1 = grvXLS.Rows[rowNo - 1].Cells[cellIdx].Attributes["style"];
                                                    style1 += "border-bottom-color:rgb(" + backColor.R + "," + backColor.G + "," + backColor.B + ")" +
                                                        ";" +
                                                        "border-bottom-style:" +
                                                        GetTheBorderStyle(1, "bottom") +
                                                        ";";
                                                grvXLS.Rows[rowNo - 1].Cells[cellIdx].Attributes["style"] = RemoveRepeatedStyles(style1);
                                                }


                                            }
                                        }

                                }
                            }
                        }



                        if (cellIdx > 0 && dtCellStyle.getLeftStyle_Border() != 0)
                        {
                            // The same left-neighbour rule as the first branch, but the code and
                            // colour come from the span's left column in dtStyles.
                            CheckLeftCell(grvXLS, grRow, rowNo, cellIdx - 1, rowOnTable, mergeCellsNo, colorLeftBorder, GetTheBorderStyle(dtCellStyle.getLeftStyle_Border(), "right"), thisMergeRow, thisMergeCol, dtStyles, xlsTheme);
                        }
                        else
                        {                            
                            // The fill fallback again tests beforeMergeStyle, not dtCellStyle.
                            if (beforeMergeStyle.getLeftStyle_Border() == 0 && !backColor.IsEmpty)
                            {
                                //border missing, must complete
                                if (cellIdx > 0)
                                {
                                    ExcelStyle dtCellStyleGrow = ((EasyXLSDemoApp.EasyXLSGrid.CellStyleData)
                                        (dtStyles.Rows[rowNo + rowOnTable][cellIdx - 1 + mergeCellsNo - thisMergeCol])).XlsStyle;
                                    if (dtCellStyleGrow != null)
                                    {
                                        // Besides needing no right border, the left neighbour must
                                        // not be a merge cell itself.
                                        if (dtCellStyleGrow.getRightStyle_Border() == 0
                                            && !dtCellStyleGrow.IsMergeCell())
                                        {
                                            String style1 = grRow.Cells[cellIdx - 1].Attributes["style"];
                                            style1 += "border-right-color:rgb(" + backColor.R + "," + backColor.G + "," + backColor.B + ")" +
                                                ";" +
                                               "border-right-style:" +
                                                GetTheBorderStyle(1, "right") +
                                                ";";
                                            grRow.Cells[cellIdx - 1].Attributes["style"] = RemoveRepeatedStyles(style1);
                                        }
                                    }
                                }
                            }
                        }

                        // Holds the style of the sheet column just right of column
                        // cellIdx+mergeCellsNo. When that column lies past the last one in
                        // dtStyles, a new ExcelStyle is used instead.
                        ExcelStyle dtCellStyleR = new ExcelStyle();
                        if (cellIdx + mergeCellsNo + 1 < dtStyles.Columns.Count)
                        {
                            dtCellStyleR =
                                ((EasyXLSDemoApp.EasyXLSGrid.CellStyleData)
                                (dtStyles.Rows[rowNo + rowOnTable][cellIdx + mergeCellsNo + 1])).XlsStyle;
                        }




                        if (dtCellStyle.getLeftStyle_Border() != 0)
                        {
                            borderStyles += "border-left-color:rgb(" + colorLeftBorder.R + "," + colorLeftBorder.G + "," + colorLeftBorder.B + ")" +
                                ";" +
                               "border-left-style:" +
                                GetTheBorderStyle(dtCellStyle.getLeftStyle_Border(), "left") +
                                ";";
                        }
                        else
                        {
                            if (!backColor.IsEmpty)
                            {
                                borderStyles += "border-left-color:rgb(" + backColor.R + "," + backColor.G + "," + backColor.B + ")" +
                                    ";" +
                                    "border-left-style:" +
                                    GetTheBorderStyle(1, "left") +
                                    ";";

                            }
                        }

                        // The right edge is chosen in this order: the right code of
                        // dtCellStyleRight; else the next column's left border, drawn on this side
                        // with its colour and code; else the fill edge; else nothing.
                        if (dtCellStyleRight.getRightStyle_Border() != 0)
                        {
                            borderStyles += "border-right-color:rgb(" + colorRightBorder.R + "," + colorRightBorder.G + "," + colorRightBorder.B + ")" +
                                ";" +
                                "border-right-style:" +
                                GetTheBorderStyle(dtCellStyleRight.getRightStyle_Border(), "right") +
                                ";";
                        }
                        else
                        {
                            bool rightLeft = false;
                            if (dtCellStyleR != null)
                            {
                                if (dtCellStyleR.getLeftStyle_Border() != 0)
                                {
                                    // colorRightBorder is replaced by the neighbour's left colour,
                                    // resolved with the same black fallback.
                                    colorRightBorder = getObjectThemeVSNormalColor(
                                        dtCellStyleR.getLeftThemeColor_Border(), dtCellStyleR.getLeftColor_Border(),
                                        xlsTheme);
                                    borderStyles +=
                                        "border-right-color:rgb(" + colorRightBorder.R + "," + colorRightBorder.G + "," +
                                        colorRightBorder.B + ")" +
                                        ";" +
                                        "border-right-style:" +
                                        GetTheBorderStyle(dtCellStyleR.getLeftStyle_Border(), "right") + ";";
                                    rightLeft = true;
                                }
                            }

                            if (!rightLeft)
                            {
                                if (!backColor.IsEmpty)
                                {
                                    borderStyles += "border-right-color:rgb(" + backColor.R + "," + backColor.G + "," + backColor.B + ")" +
                                        ";" +
                                        "border-right-style:" +
                                        GetTheBorderStyle(1, "right") +
                                        ";";
                                }
                            }
                        }

                        // The top side reads its code and colour from dtCellStyle, the span's left
                        // column.
                        if (dtCellStyle.getTopStyle_Border() != 0)
                        {
                            borderStyles += "border-top-color:rgb(" + colorTopBorder.R + "," + colorTopBorder.G + "," + colorTopBorder.B + ")" +
                                ";" +
                                "border-top-style:" +
                                GetTheBorderStyle(dtCellStyle.getTopStyle_Border(), "top") +
                                ";";
                        }
                        else
                        {
                            if (!backColor.IsEmpty)
                            {
                                borderStyles += "border-top-color:rgb(" + backColor.R + "," + backColor.G + "," + backColor.B + ")" +
                                    ";" +
                                    "border-top-style:" +
                                    GetTheBorderStyle(1, "top") +
                                    ";";
                            }
                        }
                        // The bottom side reads from the style thisMergeRow rows down, at column
                        // cellIdx+mergeCellsNo.
                        if (dtCellStyleBottom.getBottomStyle_Border() != 0)
                        {
                            borderStyles += "border-bottom-color:rgb(" + colorBottomBorder.R + "," + colorBottomBorder.G + "," + colorBottomBorder.B + ")" +
                                ";" +
                                "border-bottom-style:" +
                                GetTheBorderStyle(dtCellStyleBottom.getBottomStyle_Border(), "bottom") +
                                ";";
                        }
                        else
                        {
                            if (!backColor.IsEmpty)
                            {
                                borderStyles += "border-bottom-color:rgb(" + backColor.R + "," + backColor.G + "," + backColor.B + ")" +
                                    ";" +
                                    "border-bottom-style:" +
                                    GetTheBorderStyle(1, "bottom") +
                                    ";";

                            }
                        }
                    }
                }
            }

            // In the first branch, sides are appended in the order left, right, top, bottom; the
            // merged branch uses the same order.
            return borderStyles;

        }

        /*
         *  Very specific Scenarios when border color needs to be changed on the last col / row of the span.
         */
        private static void CheckLeftCell(GridView grvXLS, GridViewRow grRow, int rowNo, int colIdx, int rowOnGridView, int mergeCellsNo, System.Drawing.Color rightColorBorder,
            String rightBorderStyle, int thisMergeRow, int thisMergeCol, DataTable dtStyles, EasyXLS.Themes.ExcelTheme xlsTheme)
        {
            // colIdx is already the left neighbour's grid index, since callers pass cellIdx-1.
            // With thisMergeRow 0 the neighbour needs a non-null style, no right border and no
            // merge flag. The other branch checks only the right border, and it also needs colIdx
            // below grvXLS.Columns.Count before writing.
            if (thisMergeRow == 0)
            {
                // Example: rowNo 4, rowOnGridView 1, colIdx 2, mergeCellsNo 1 and thisMergeCol 0
                // read dtStyles cell (5,3).
                ExcelStyle XlsStyleLeft = ((EasyXLSDemoApp.EasyXLSGrid.CellStyleData)(dtStyles.Rows[rowNo + rowOnGridView][colIdx + mergeCellsNo - thisMergeCol])).XlsStyle;
                if (XlsStyleLeft != null)
                {

                    if (XlsStyleLeft.getRightStyle_Border() == 0 && !XlsStyleLeft.IsMergeCell())
                    {
                        if (grRow.Cells.Count > colIdx)
                        {
                            // The new right-border declarations are appended and then normalised,
                            // so they replace any earlier right-border colour, style or width on
                            // that cell.
                            String style1 = grRow.Cells[colIdx].Attributes["style"];
                            style1 += "border-right-color:rgb(" + rightColorBorder.R + "," + rightColorBorder.G + "," + rightColorBorder.B + ")" +
                                ";" +
                               "border-right-style:" +
                                rightBorderStyle +
                                ";";
                            grRow.Cells[colIdx].Attributes["style"] = RemoveRepeatedStyles(style1);
                        }
                    }

                }
            }
            else
            {
                ExcelStyle XlsStyleLeft = ((EasyXLSDemoApp.EasyXLSGrid.CellStyleData)(dtStyles.Rows[rowNo + rowOnGridView][colIdx + mergeCellsNo - thisMergeCol])).XlsStyle;
                if (XlsStyleLeft.getRightStyle_Border() == 0)
                {
                    if (grRow.Cells.Count  > colIdx)
                    {
                        String style1 = grRow.Cells[colIdx].Attributes["style"];
                        style1 += "border-right-color:rgb(" + rightColorBorder.R + "," + rightColorBorder.G + "," + rightColorBorder.B + ")" +
                            ";" +
                           "border-right-style:" +
                           rightBorderStyle + ";";
                        if (colIdx < grvXLS.Columns.Count)
                        {
                            grRow.Cells[colIdx].Attributes["style"] = RemoveRepeatedStyles(style1);
                        }
                    }
                }
            }
        }

        private static void CheckTopCell(GridView gridView, int rowNo, int colIdx, int rowOnGridView, int mergeCellsNo, 
            System.Drawing.Color bottomColorBorder, String bottomBorderStyle, int thisMergeCol, DataTable dtStyles, List<EasyXLSGridData.CellSpan> rowMergedCells, EasyXLS.Themes.ExcelTheme xlsTheme)
        {
            // rowNo arrives already pointing at the row above. FindLast picks the last span entry
            // in that row whose cellIndex is at or before colIdx; the same search runs three
            // times, for columnSpan, cellIndex and rowSpan.
            int columnSpan = (rowMergedCells.FindLast(x => x.cellIndex <= colIdx))
                .columnSpan;
            int offsetColMerged = (rowMergedCells.FindLast(x => x.cellIndex <= colIdx))
                .cellIndex;
            // The found cellIndex is never above colIdx, so after this check offsetColMerged
            // equals colIdx.
            if (offsetColMerged < 0 || colIdx > offsetColMerged)
            {
                offsetColMerged = colIdx;
            }

            // A span of N rows moves rowNo up N-1 rows; for example, rowNo 5 with rowSpan 3
            // becomes 3. A rowSpan of 0 or 1 leaves rowNo unchanged.
            int rowSpan = (rowMergedCells.FindLast(x => x.cellIndex <= colIdx)).rowSpan;
            if (rowSpan > 0)
                rowSpan -= 1;
            rowNo -= rowSpan;

            // calcCol is the grid cell to edit, and calcCol+columnSpan is its dtStyles column.
            // Example: colIdx 4, mergeCellsNo 2, thisMergeCol 0 and columnSpan 1 give calcCol 5
            // and dtStyles column 6.
            int calcCol = offsetColMerged + (mergeCellsNo - thisMergeCol - columnSpan);
            // Only the dtStyles column calcCol+columnSpan and the row upper bound are checked
            // here.
            if (calcCol + columnSpan < dtStyles.Columns.Count && calcCol + columnSpan >= 0)
            {
                if (rowNo + rowOnGridView < dtStyles.Rows.Count)
                {
                    // With no column offset, only grid cell calcCol is considered. Otherwise the
                    // loop walks h from thisMergeCol down to 0, for example h = 2, 1, 0. It edits
                    // each grid cell calcCol+h whose style in dtStyles column calcCol+columnSpan+h
                    // has no bottom border.
                    if (thisMergeCol == 0)
                    {
                        ExcelStyle XlsStyleBottom = ((EasyXLSDemoApp.EasyXLSGrid.CellStyleData)(dtStyles.Rows[rowNo + rowOnGridView][calcCol + columnSpan])).XlsStyle;
                        if (XlsStyleBottom.getBottomStyle_Border() == 0)
                        {
                            if (gridView.Rows.Count > rowNo)
                            {
                                if (gridView.Rows[rowNo].Cells.Count > calcCol && calcCol >= 0)
                                {
                                    // The bottom colour and style passed in by the caller are
                                    // appended and normalised, so they replace any earlier bottom
                                    // border on that cell.
                                    String style1 = gridView.Rows[rowNo].Cells[calcCol].Attributes["style"];
                                    style1 += "border-bottom-color:rgb(" + bottomColorBorder.R + "," + bottomColorBorder.G + "," + bottomColorBorder.B + ")" +
                                        ";" +
                                        "border-bottom-style:" +
                                        bottomBorderStyle +
                                        ";";

                                    if (rowNo < gridView.Rows.Count)
                                    {
                                        if (calcCol < gridView.Rows[rowNo].Cells.Count)
                                        {
                                            gridView.Rows[rowNo].Cells[calcCol].Attributes["style"] = RemoveRepeatedStyles(style1);
                                        }
                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        for (int h = thisMergeCol; h >= 0; h--)
                        {
                            ExcelStyle XlsStyleBottom = ((EasyXLSDemoApp.EasyXLSGrid.CellStyleData)
                                    (dtStyles.Rows[rowNo + rowOnGridView][calcCol + columnSpan + h])).XlsStyle;
                            if (XlsStyleBottom.getBottomStyle_Border() == 0)
                            {
                                if (gridView.Rows.Count > rowNo)
                                {
                                    if (gridView.Rows[rowNo].Cells.Count > calcCol + h && calcCol + h >= 0)
                                    {
                                        String style1 = gridView.Rows[rowNo].Cells[calcCol + h].Attributes["style"];
                                        style1 += "border-bottom-color:rgb(" + bottomColorBorder.R + "," + bottomColorBorder.G + "," +
                                                  bottomColorBorder.B + ")" +
                                                  ";" +
                                                  "border-bottom-style:" +
                                                  bottomBorderStyle +
                                                  ";";

                                        if (calcCol + h < gridView.Rows[rowNo].Cells.Count)
                                        {
                                            gridView.Rows[rowNo].Cells[calcCol + h].Attributes["style"] = RemoveRepeatedStyles(style1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns text-align and vertical-align declarations. hAlign and vAlign are lower-cased
        /// before comparison, so both must be non-null, and cell cellIdx must exist in grRow.
        /// </summary>
        public static String SetAlignment(GridViewRow grRow, ExcelStyle style, int cellIdx, String dataType)
        {
            // This default survives only when no horizontal value matches. Any match replaces the
            // whole string, including the vertical-align part, and the vertical part is appended
            // again further down.
            String cellStyle = "text-align:right;vertical-align:bottom;";

            String hAlign = style.getHorizontalAlignment();
            // The values are compared against the lower-cased names of the WebControls alignment
            // enums: "center", "justify", "left" and "right".
            if (hAlign.ToLower() == HorizontalAlign.Center.ToString().ToLower())
            {
                cellStyle = "text-align:center;";
            }
            if (hAlign.ToLower() == HorizontalAlign.Justify.ToString().ToLower())
            {
                cellStyle = "text-align:justify;";
            }
            // "general" is first set to left here and then refined in the block below.
            if (hAlign.ToLower() == HorizontalAlign.Left.ToString().ToLower() || hAlign.ToLower() == "general")
            {
                cellStyle = "text-align:left;";
            }
            if (hAlign.ToLower() == HorizontalAlign.Right.ToString().ToLower())
            {
                cellStyle = "text-align:right;";
            }

            //special case for general horizontal alignment
            if (hAlign.ToLower() == "general")
            {
                // In the general case each later check overrides earlier ones. Numeric or date
                // data, a '%', '$' or '0' in the format, or cell text that parses as int or double
                // all give right alignment. dataType "string" is checked last and gives left.
                // Example: "string" with text "42" ends left; format "0.00" with any other
                // dataType ends right.
                if (dataType == "numeric" || dataType == "date")
                {
                    cellStyle = "text-align:right;";
                }

                var formatStyle = style.getFormat();
                if (formatStyle.Contains("%") || formatStyle.Contains("$"))
                {
                    cellStyle = "text-align:right;";
                }

                if (formatStyle.Contains("0"))
                    cellStyle = "text-align:right;";

                int parsedInt;
                double parsedDouble;
                // double.TryParse uses the current culture, so which texts count as numbers
                // depends on the culture's decimal and group separators.
                if (Int32.TryParse(grRow.Cells[cellIdx].Text, out parsedInt) || double.TryParse(grRow.Cells[cellIdx].Text, out parsedDouble))
                {
                    
                    cellStyle = "text-align:right;";
                }

                if (dataType == "string")
                {
                    cellStyle = "text-align:left;";
                }

            }

            // Only bottom, middle, notset and top add a declaration. When hAlign matched nothing,
            // the default's vertical-align:bottom stays in place and a second vertical-align is
            // appended after it.
            String vAlign = style.getVerticalAlignment();
            if (vAlign.ToLower() == VerticalAlign.Bottom.ToString().ToLower())
            {
                cellStyle += "vertical-align:bottom;";
            }
            if (vAlign.ToLower() == VerticalAlign.Middle.ToString().ToLower())
            {
                cellStyle += "vertical-align:middle;";
            }
            if (vAlign.ToLower() == VerticalAlign.NotSet.ToString().ToLower())
            {
                cellStyle += "vertical-align:notset;";
            }
            if (vAlign.ToLower() == VerticalAlign.Top.ToString().ToLower())
            {
                cellStyle += "vertical-align:top;";
            }

            return cellStyle;
        }

        /// <summary>
        /// Returns the font part of the inline style. The body-font and heading-font flags replace
        /// the style's own family with the theme's scheme font, so xlsTheme must be non-null
        /// whenever either flag is set.
        /// </summary>
        public static string SetFontAttributes(GridViewRow grRow, ExcelStyle style, int cellIdx, bool isNumericRed, EasyXLS.Themes.ExcelTheme xlsTheme)
        {
            string fontAttr = "";
            //font family
            string fontFamily = style.getFont();
            if (style.IsBodyFont())
            {
                fontFamily = xlsTheme.getFontScheme().getBodyFont();
            }
            else if (style.IsHeadingsFont())
            {
                fontFamily = xlsTheme.getFontScheme().getHeadingFont();
            }

            fontAttr += "font-family: " + fontFamily + ";";
            //font size
            int fontSize = style.getFontSize();
            fontAttr += "font-size: " + fontSize + "pt;";
            //font color
            var color = EasyXLSGridData.getObjectThemeVSNormalColor(style.getForegroundThemeColor(),
                    style.getForeground(), xlsTheme, "foreground");
            // The text colour is resolved by EasyXLSGridData's own getObjectThemeVSNormalColor
            // with the "foreground" argument, not by the border helper in this class.
            fontAttr += "color: rgb(" + color.R + "," + color.G + "," + color.B + ");";

            // A second color declaration is appended after the first; in CSS the later one
            // applies, so the text shows red.
            if (isNumericRed)
            {
                fontAttr += "color: rgb(" + Color.Red.R + "," + Color.Red.G + "," + Color.Red.B + ");";
            }


            int underline = style.getUnderlineStyle();
            // Only underline code 1 adds an underline; any other code adds none.
            if (underline == 1)
            {
                fontAttr += "text-decoration: underline;";
            }

            // Exactly one font-weight and one font-style are always emitted, set either to the
            // flagged value or to normal.
            bool bold = style.IsBold();
            if (bold)
            {
                fontAttr += "font-weight: bold;";
            }
            else
            {
                fontAttr += "font-weight: normal;";
            }

            bool italic = style.IsItalic();
            if (italic)
            {
                fontAttr += "font-style: italic;";
            }
            else
            {
                fontAttr += "font-style: normal;";
            }


            bool strikethrough = style.IsStrikethrough();
            // A strikethrough emits a second text-decoration that repeats the underline when the
            // underline code is 1, because the later declaration replaces the earlier one.
            // Example: underline 1 plus strikethrough ends as "text-decoration: underline
            // line-through;".
            if (strikethrough)
            {
                fontAttr += "text-decoration: " + (underline == 1 ? "underline " : "") + "line-through;";
            }

            // Wrap maps to white-space normal, and no wrap to nowrap, so every result carries one
            // white-space declaration.
            bool wrap = style.IsWrap();
            if (wrap)
            {
                fontAttr += "white-space: normal;";

            }
            else
            {
                fontAttr += "white-space: nowrap;";
            }



            // Example: family F, size 11, black, bold, no other flags gives "font-family:
            // F;font-size: 11pt;color: rgb(0,0,0);font-weight: bold;font-style:
            // normal;white-space: nowrap;".
            return fontAttr;
        }

    }
}
