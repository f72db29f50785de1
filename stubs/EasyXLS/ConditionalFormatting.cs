// Stand-in for the EasyXLS library (not served by any registry): a sheet's conditional formats,
// read through NPOI (colours from the .xlsx differential formats). Only the members the site calls.
using System.Collections.Generic;
using System.Drawing;
using NPOI.OpenXmlFormats.Spreadsheet;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using EasyXLS.Themes;

namespace EasyXLS
{
    /// <summary>A block of rules over one range of the sheet.</summary>
    public class ExcelConditionalFormatting
    {
        private readonly CellRangeAddress _range;
        private readonly List<ExcelCondition> _conditions = new List<ExcelCondition>();

        private ExcelConditionalFormatting(CellRangeAddress range)
        {
            _range = range;
        }

        internal static List<ExcelConditionalFormatting> Read(ExcelWorksheet worksheet)
        {
            List<ExcelConditionalFormatting> result = new List<ExcelConditionalFormatting>();
            ISheetConditionalFormatting formats = worksheet.Sheet.SheetConditionalFormatting;
            XSSFSheet xlsxSheet = worksheet.Sheet as XSSFSheet;
            for (int i = 0; i < formats.NumConditionalFormattings; i++)
            {
                IConditionalFormatting format = formats.GetConditionalFormattingAt(i);
                List<CT_CfRule> ctRules = xlsxSheet == null ? null : Worksheet(xlsxSheet).conditionalFormatting[i].cfRule;
                foreach (CellRangeAddress range in format.GetFormattingRanges())
                {
                    ExcelConditionalFormatting block = new ExcelConditionalFormatting(range);
                    for (int r = 0; r < format.NumberOfRules; r++)
                    {
                        CT_Dxf dxf = null;
                        if (ctRules != null && ctRules[r].dxfIdSpecified)
                            dxf = ((XSSFWorkbook)worksheet.Sheet.Workbook).GetStylesSource().GetDxfAt((int)ctRules[r].dxfId);
                        block._conditions.Add(new ExcelCondition(worksheet.Sheet.Workbook, format.GetRule(r), dxf));
                    }
                    result.Add(block);
                }
            }
            return result;
        }

        /// <summary>The sheet's XML, where the rules' differential formats are named (NPOI keeps it internal).</summary>
        private static CT_Worksheet Worksheet(XSSFSheet sheet)
        {
            return (CT_Worksheet)typeof(XSSFSheet).GetMethod("GetCTWorksheet", System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).Invoke(sheet, null);
        }

        public int getFirstRow() { return _range.FirstRow; }

        public int getLastRow() { return _range.LastRow; }

        public int getFirstColumn() { return _range.FirstColumn; }

        public int getLastColumn() { return _range.LastColumn; }

        public int ConditionCount() { return _conditions.Count; }

        public ExcelCondition getConditionAt(int index) { return _conditions[index]; }
    }

    /// <summary>One rule: a "cell value" comparison (type 1) or a formula (type 2), with the format it applies.</summary>
    public class ExcelCondition
    {
        private readonly int _type;
        private readonly int _operator;
        private readonly string _formula1;
        private readonly string _formula2;
        private readonly bool _hasFont, _hasBorder, _hasPattern;
        private readonly bool _bold, _italic, _strikethrough;
        private readonly int _underline;
        private readonly ColorRef _foreground, _background;
        private readonly int[] _borderStyle = new int[4];
        private ColorRef[] _borderColor = new ColorRef[4];
        private const int LEFT = 0, RIGHT = 1, TOP = 2, BOTTOM = 3;

        internal ExcelCondition(IWorkbook workbook, IConditionalFormattingRule rule, CT_Dxf dxf)
        {
            _type = (int)rule.ConditionType;
            _operator = (int)rule.ComparisonOperation;
            _formula1 = string.IsNullOrEmpty(rule.Formula1) ? "" : "=" + rule.Formula1;
            _formula2 = string.IsNullOrEmpty(rule.Formula2) ? "" : "=" + rule.Formula2;
            IFontFormatting font = rule.GetFontFormatting();
            IBorderFormatting border = rule.GetBorderFormatting();
            IPatternFormatting pattern = rule.GetPatternFormatting();
            _hasFont = font != null;
            _hasBorder = border != null;
            _hasPattern = pattern != null;
            if (font != null)
            {
                _bold = font.IsBold;
                _italic = font.IsItalic;
                _underline = ExcelStyle.Underline(font.UnderlineType);
                _foreground = dxf != null && dxf.font != null ? ColorRef.OfFont(workbook, new XSSFFont(dxf.font)) : ColorRef.Indexed(workbook, font.FontColorIndex);
                _strikethrough = dxf != null && dxf.font != null && dxf.font.strike != null && dxf.font.strike.Count > 0 && dxf.font.strike[0].val;
            }
            if (border != null)
            {
                _borderStyle[LEFT] = (int)border.BorderLeft;
                _borderStyle[RIGHT] = (int)border.BorderRight;
                _borderStyle[TOP] = (int)border.BorderTop;
                _borderStyle[BOTTOM] = (int)border.BorderBottom;
                if (dxf != null && dxf.border != null)
                    _borderColor = ColorRef.Of(dxf.border);
                else
                {
                    _borderColor[LEFT] = ColorRef.Indexed(workbook, border.LeftBorderColor);
                    _borderColor[RIGHT] = ColorRef.Indexed(workbook, border.RightBorderColor);
                    _borderColor[TOP] = ColorRef.Indexed(workbook, border.TopBorderColor);
                    _borderColor[BOTTOM] = ColorRef.Indexed(workbook, border.BottomBorderColor);
                }
            }
            if (pattern != null)
            {
                if (dxf != null && dxf.fill != null && dxf.fill.patternFill != null)
                {
                    CT_PatternFill fill = dxf.fill.patternFill;
                    _background = ColorRef.Of(fill.bgColor ?? fill.fgColor);
                }
                else
                {
                    _background = ColorRef.Indexed(workbook, pattern.FillBackgroundColor);
                    if (_background.Color.IsEmpty) _background = ColorRef.Indexed(workbook, pattern.FillForegroundColor);
                }
            }
        }

        public int getConditionType() { return _type; }

        public int getOperator() { return _operator; }

        /// <summary>"=" followed by the rule's first formula, "" where there is none.</summary>
        public string getFirstFormula() { return _formula1; }

        public string getSecondFormula() { return _formula2; }

        public bool ContainsFontFormatting() { return _hasFont; }

        public bool ContainsBorderFormatting() { return _hasBorder; }

        public bool ContainsPatternFormatting() { return _hasPattern; }

        public int getUnderlineStyle() { return _underline; }

        public bool IsBold() { return _bold; }

        public bool IsItalic() { return _italic; }

        public bool IsStrikethrough() { return _strikethrough; }

        public Color getForeground() { return _foreground.Color; }

        public ThemeColor getForegroundThemeColor() { return _foreground.Theme; }

        public Color getBackground() { return _background.Color; }

        public ThemeColor getBackgroundThemeColor() { return _background.Theme; }

        public int getLeftStyle_Border() { return _borderStyle[LEFT]; }
        public int getRightStyle_Border() { return _borderStyle[RIGHT]; }
        public int getTopStyle_Border() { return _borderStyle[TOP]; }
        public int getBottomStyle_Border() { return _borderStyle[BOTTOM]; }
        public Color getLeftColor_Border() { return _borderColor[LEFT].Color; }
        public Color getRightColor_Border() { return _borderColor[RIGHT].Color; }
        public Color getTopColor_Border() { return _borderColor[TOP].Color; }
        public Color getBottomColor_Border() { return _borderColor[BOTTOM].Color; }
        public ThemeColor getLeftThemeColor_Border() { return _borderColor[LEFT].Theme; }
        public ThemeColor getRightThemeColor_Border() { return _borderColor[RIGHT].Theme; }
        public ThemeColor getTopThemeColor_Border() { return _borderColor[TOP].Theme; }
        public ThemeColor getBottomThemeColor_Border() { return _borderColor[BOTTOM].Theme; }
    }
}
