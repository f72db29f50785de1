// Stand-in for the EasyXLS library (not served by any registry): a cell's style (number format,
// font, fill, borders, alignment) and rich text runs, read through NPOI. Only the members the site calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.OpenXmlFormats.Spreadsheet;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.XSSF.UserModel.Extensions;
using EasyXLS.Themes;

namespace EasyXLS
{
    /// <summary>A plain colour or a theme colour, as a file names it.</summary>
    internal struct ColorRef
    {
        public Color Color;
        public ThemeColor Theme;

        public ColorRef(Color color, ThemeColor theme)
        {
            Color = color;
            Theme = theme;
        }

        public static ColorRef Of(CT_Color color)
        {
            if (color == null || color.auto) return new ColorRef();
            double tint = color.tintSpecified ? color.tint : 0;
            if (color.themeSpecified) return new ColorRef(Color.Empty, new ThemeColor((int)color.theme, tint));
            if (color.rgbSpecified && color.rgb != null && color.rgb.Length >= 3)
            {
                byte[] rgb = color.rgb;
                int o = rgb.Length - 3;
                return new ColorRef(ThemeColor.Tint(Color.FromArgb(rgb[o], rgb[o + 1], rgb[o + 2]), tint), null);
            }
            if (color.indexedSpecified) return Indexed(null, (short)color.indexed);
            return new ColorRef();
        }

        /// <summary>The colours of a border's left, right, top and bottom sides.</summary>
        public static ColorRef[] Of(CT_Border border)
        {
            CT_BorderPr[] sides = { border.left, border.right, border.top, border.bottom };
            return Array.ConvertAll(sides, side => Of(side == null ? null : side.color));
        }

        /// <summary>A colour of the workbook's palette (Excel's default palette for .xlsx); automatic is empty.</summary>
        public static ColorRef Indexed(IWorkbook workbook, short index)
        {
            HSSFColor color = null;
            HSSFWorkbook xls = workbook as HSSFWorkbook;
            if (index == HSSFColor.Automatic.Index || index == 0x7FFF || index == 65) return new ColorRef();
            if (xls != null) color = xls.GetCustomPalette().GetColor(index);
            else color = HSSFColor.GetIndexHash()[(int)index] as HSSFColor;
            if (color == null) return new ColorRef();
            byte[] rgb = color.GetTriplet();
            return new ColorRef(Color.FromArgb(rgb[0], rgb[1], rgb[2]), null);
        }

        public static ColorRef OfFont(IWorkbook workbook, IFont font)
        {
            XSSFFont xlsxFont = font as XSSFFont;
            if (xlsxFont != null)
                return xlsxFont.GetCTFont().sizeOfColorArray() > 0 ? Of(xlsxFont.GetCTFont().GetColorArray(0)) : new ColorRef();
            return Indexed(workbook, font.Color);
        }
    }

    public class ExcelStyle
    {
        private string _format = "General";
        private string _font = "Calibri";
        private int _fontSize = 11;
        private bool _bodyFont;
        private bool _headingsFont;
        private ColorRef _foreground;
        private ColorRef _background;
        internal ColorRef PatternColor;
        internal int Pattern;
        private bool _bold;
        private bool _italic;
        private bool _strikethrough;
        private int _underline;
        private bool _wrap;
        private string _horizontalAlignment = "general";
        private string _verticalAlignment = "bottom";
        private bool _mergeCell;
        private int[] _borderStyle = new int[4];
        private ColorRef[] _borderColor = new ColorRef[4];
        private const int LEFT = 0, RIGHT = 1, TOP = 2, BOTTOM = 3;

        internal static ExcelStyle Of(IWorkbook workbook, ICellStyle cellStyle, bool mergeCell)
        {
            ICellStyle style = cellStyle ?? workbook.GetCellStyleAt(0);
            ExcelStyle result = new ExcelStyle();
            result._mergeCell = mergeCell;
            result._format = style.GetDataFormatString() ?? "General";
            IFont font = style.GetFont(workbook);
            result._font = font.FontName;
            result._fontSize = FontSize(workbook, font);
            result._foreground = ColorRef.OfFont(workbook, font);
            result._bold = font.IsBold;
            result._italic = font.IsItalic;
            result._strikethrough = font.IsStrikeout;
            result._underline = Underline(font.Underline);
            XSSFFont xlsxFont = font as XSSFFont;
            if (xlsxFont != null)
            {
                result._bodyFont = xlsxFont.GetScheme() == FontScheme.MINOR;
                result._headingsFont = xlsxFont.GetScheme() == FontScheme.MAJOR;
            }
            result._wrap = style.WrapText;
            result._horizontalAlignment = Horizontal(style.Alignment);
            result._verticalAlignment = Vertical(style.VerticalAlignment);
            result.Pattern = (int)style.FillPattern;
            ColorRef fill, patternBack;
            XSSFCellStyle xlsxStyle = style as XSSFCellStyle;
            if (xlsxStyle != null)
            {
                // the border that the format names, whether or not it says applyBorder, as Excel reads it
                XSSFCellBorder border = ((XSSFWorkbook)workbook).GetStylesSource().GetBorderAt((int)xlsxStyle.GetCoreXf().borderId);
                result._borderStyle = Array.ConvertAll(new[] { BorderSide.LEFT, BorderSide.RIGHT, BorderSide.TOP, BorderSide.BOTTOM },
                    side => (int)border.GetBorderStyle(side));
                result._borderColor = ColorRef.Of(border.GetCTBorder());
                CT_PatternFill patternFill = xlsxStyle.GetCTFill() == null ? null : xlsxStyle.GetCTFill().patternFill;
                fill = ColorRef.Of(patternFill == null ? null : patternFill.fgColor);
                patternBack = ColorRef.Of(patternFill == null ? null : patternFill.bgColor);
            }
            else
            {
                result._borderStyle[LEFT] = (int)style.BorderLeft;
                result._borderStyle[RIGHT] = (int)style.BorderRight;
                result._borderStyle[TOP] = (int)style.BorderTop;
                result._borderStyle[BOTTOM] = (int)style.BorderBottom;
                result._borderColor[LEFT] = ColorRef.Indexed(workbook, style.LeftBorderColor);
                result._borderColor[RIGHT] = ColorRef.Indexed(workbook, style.RightBorderColor);
                result._borderColor[TOP] = ColorRef.Indexed(workbook, style.TopBorderColor);
                result._borderColor[BOTTOM] = ColorRef.Indexed(workbook, style.BottomBorderColor);
                fill = ColorRef.Indexed(workbook, style.FillForegroundColor);
                patternBack = ColorRef.Indexed(workbook, style.FillBackgroundColor);
            }
            for (int side = 0; side < 4; side++)
                if (result._borderStyle[side] == 0) result._borderColor[side] = new ColorRef();
            if (style.FillPattern == FillPattern.SolidForeground)
                result._background = fill;
            else if (style.FillPattern != FillPattern.NoFill)
            {
                result._background = patternBack;
                result.PatternColor = fill;
            }
            return result;
        }

        /// <summary>The font's size in points; the workbook's default where an .xlsx font names none.</summary>
        internal static int FontSize(IWorkbook workbook, IFont font)
        {
            XSSFFont xlsxFont = font as XSSFFont;
            XSSFFont defaultFont = workbook.GetFontAt(0) as XSSFFont;
            if (xlsxFont != null && xlsxFont.GetCTFont().sizeOfSzArray() == 0 && xlsxFont.GetCTFont() != defaultFont.GetCTFont())
                return FontSize(workbook, defaultFont);
            return (int)Math.Round(font.FontHeightInPoints);
        }

        internal static int Underline(FontUnderlineType underline)
        {
            switch (underline)
            {
                case FontUnderlineType.Single: return 1;
                case FontUnderlineType.Double: return 2;
                case FontUnderlineType.SingleAccounting: return 3;
                case FontUnderlineType.DoubleAccounting: return 4;
                default: return 0;
            }
        }

        private static string Horizontal(HorizontalAlignment alignment)
        {
            switch (alignment)
            {
                case HorizontalAlignment.Left: return "left";
                case HorizontalAlignment.Center: return "center";
                case HorizontalAlignment.Right: return "right";
                case HorizontalAlignment.Justify: return "justify";
                case HorizontalAlignment.Fill: return "fill";
                case HorizontalAlignment.CenterSelection: return "centerAcrossSelection";
                case HorizontalAlignment.Distributed: return "distributed";
                default: return "general";
            }
        }

        private static string Vertical(VerticalAlignment alignment)
        {
            switch (alignment)
            {
                case VerticalAlignment.Top: return "top";
                case VerticalAlignment.Center: return "middle";
                case VerticalAlignment.Justify: return "justify";
                case VerticalAlignment.Distributed: return "distributed";
                default: return "bottom";
            }
        }

        public ExcelStyle Clone()
        {
            ExcelStyle copy = (ExcelStyle)MemberwiseClone();
            Array.Copy(_borderStyle, copy._borderStyle = new int[4], 4);
            Array.Copy(_borderColor, copy._borderColor = new ColorRef[4], 4);
            return copy;
        }

        public string getFormat() { return _format; }

        public string getFont() { return _font; }

        public int getFontSize() { return _fontSize; }

        public bool IsBodyFont() { return _bodyFont; }

        public bool IsHeadingsFont() { return _headingsFont; }

        public Color getForeground() { return _foreground.Color; }

        public ThemeColor getForegroundThemeColor() { return _foreground.Theme; }

        public void setForeground(Color color) { _foreground = new ColorRef(color, null); }

        public Color getBackground() { return _background.Color; }

        public ThemeColor getBackgroundThemeColor() { return _background.Theme; }

        public void setBackground(Color color) { _background = new ColorRef(color, null); }

        public bool IsBold() { return _bold; }

        public void setBold(bool bold) { _bold = bold; }

        public bool IsItalic() { return _italic; }

        public void setItalic(bool italic) { _italic = italic; }

        public bool IsStrikethrough() { return _strikethrough; }

        public void setStrikethrough(bool strikethrough) { _strikethrough = strikethrough; }

        public int getUnderlineStyle() { return _underline; }

        public void setUnderlineStyle(int underline) { _underline = underline; }

        public bool IsWrap() { return _wrap; }

        public string getHorizontalAlignment() { return _horizontalAlignment; }

        public string getVerticalAlignment() { return _verticalAlignment; }

        public bool IsMergeCell() { return _mergeCell; }

        public int getLeftStyle_Border() { return _borderStyle[LEFT]; }
        public int getRightStyle_Border() { return _borderStyle[RIGHT]; }
        public int getTopStyle_Border() { return _borderStyle[TOP]; }
        public int getBottomStyle_Border() { return _borderStyle[BOTTOM]; }
        public void setLeftStyle_Border(int style) { _borderStyle[LEFT] = style; }
        public void setRightStyle_Border(int style) { _borderStyle[RIGHT] = style; }
        public void setTopStyle_Border(int style) { _borderStyle[TOP] = style; }
        public void setBottomStyle_Border(int style) { _borderStyle[BOTTOM] = style; }

        public Color getLeftColor_Border() { return _borderColor[LEFT].Color; }
        public Color getRightColor_Border() { return _borderColor[RIGHT].Color; }
        public Color getTopColor_Border() { return _borderColor[TOP].Color; }
        public Color getBottomColor_Border() { return _borderColor[BOTTOM].Color; }
        public void setLeftColor_Border(Color color) { _borderColor[LEFT] = new ColorRef(color, null); }
        public void setRightColor_Border(Color color) { _borderColor[RIGHT] = new ColorRef(color, null); }
        public void setTopColor_Border(Color color) { _borderColor[TOP] = new ColorRef(color, null); }
        public void setBottomColor_Border(Color color) { _borderColor[BOTTOM] = new ColorRef(color, null); }

        public ThemeColor getLeftThemeColor_Border() { return _borderColor[LEFT].Theme; }
        public ThemeColor getRightThemeColor_Border() { return _borderColor[RIGHT].Theme; }
        public ThemeColor getTopThemeColor_Border() { return _borderColor[TOP].Theme; }
        public ThemeColor getBottomThemeColor_Border() { return _borderColor[BOTTOM].Theme; }
    }

    /// <summary>One run of a cell's or a comment's text, with its font.</summary>
    internal class RichText
    {
        public string Text;
        public string Font;
        public int Size;
        public Color Color;
        public bool Bold, Italic, Strike;
        public int Underline;

        private static RichText Of(ExcelDocument document, string text, IFont font)
        {
            IWorkbook workbook = document.Workbook;
            ColorRef color = ColorRef.OfFont(workbook, font);
            return new RichText
            {
                Text = text, Font = font.FontName, Size = ExcelStyle.FontSize(workbook, font),
                Color = color.Theme != null ? color.Theme.getColorForTheme(document.getTheme()) : color.Color,
                Bold = font.IsBold, Italic = font.IsItalic, Strike = font.IsStrikeout, Underline = ExcelStyle.Underline(font.Underline)
            };
        }

        public static List<RichText> Runs(ExcelDocument document, ICell cell)
        {
            IFont cellFont = (cell.CellStyle ?? document.Workbook.GetCellStyleAt(0)).GetFont(document.Workbook);
            return Runs(document, cell.RichStringCellValue, cellFont);
        }

        public static List<RichText> Runs(ExcelDocument document, IRichTextString text)
        {
            return Runs(document, text, document.Workbook.GetFontAt(0));
        }

        private static List<RichText> Runs(ExcelDocument document, IRichTextString text, IFont baseFont)
        {
            List<RichText> runs = new List<RichText>();
            string s = text.String ?? "";
            int count = text.NumFormattingRuns;
            int start = count > 0 ? text.GetIndexOfFormattingRun(0) : s.Length;
            if (start > 0 || count == 0) runs.Add(Of(document, s.Substring(0, start), baseFont));
            for (int i = 0; i < count; i++)
            {
                int from = text.GetIndexOfFormattingRun(i);
                int to = i + 1 < count ? text.GetIndexOfFormattingRun(i + 1) : s.Length;
                IFont font = null;
                IWorkbook workbook = document.Workbook;
                if (text is XSSFRichTextString) font = ((XSSFRichTextString)text).GetFontOfFormattingRun(i);
                else if (text is HSSFRichTextString) font = workbook.GetFontAt(((HSSFRichTextString)text).GetFontOfFormattingRun(i));
                if (to > from) runs.Add(Of(document, s.Substring(from, to - from), font ?? baseFont));
            }
            return runs;
        }

        public string ToHtml()
        {
            return "<span style=\"color:rgb(" + Color.R + "," + Color.G + "," + Color.B + ");font-family:" + Font +
                ";font-size:" + Size + "pt;font-weight:" + (Bold ? "bold" : "normal") + ";font-style:" + (Italic ? "italic" : "normal") +
                (Underline > 0 ? ";text-decoration:underline" : Strike ? ";text-decoration:line-through" : "") + "\">" +
                System.Net.WebUtility.HtmlEncode(Text).Replace("\n", "<br/>") + "</span>";
        }
    }
}
