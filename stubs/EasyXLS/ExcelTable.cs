// Stand-in for the EasyXLS library (not served by any registry): a worksheet's cells, rows,
// columns and merged ranges, read through NPOI. Only the members the site calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace EasyXLS
{
    public class ExcelTable
    {
        internal ExcelWorksheet Worksheet;
        private readonly List<CellRangeAddress> _merged = new List<CellRangeAddress>();
        private readonly Dictionary<KeyValuePair<int, int>, ExcelCell> _cells = new Dictionary<KeyValuePair<int, int>, ExcelCell>();
        private readonly int _rowCount;
        private readonly int _columnCount;

        public ExcelTable()
        {
        }

        internal ExcelTable(ExcelWorksheet worksheet)
        {
            Worksheet = worksheet;
            ISheet sheet = worksheet.Sheet;
            for (int i = 0; i < sheet.NumMergedRegions; i++)
                _merged.Add(sheet.GetMergedRegion(i));
            foreach (IRow row in sheet)
            {
                if (row.LastCellNum > _columnCount) _columnCount = row.LastCellNum;
                if (row.RowNum + 1 > _rowCount) _rowCount = row.RowNum + 1;
            }
        }

        internal ISheet Sheet
        {
            get { return Worksheet.Sheet; }
        }

        /// <summary>The used rows: the last used row + 1.</summary>
        public int RowCount()
        {
            return _rowCount;
        }

        /// <summary>The used columns: the last used column + 1.</summary>
        public int ColumnCount()
        {
            return _columnCount;
        }

        public ExcelRow easy_getRowAt(int row)
        {
            if (row < 0) throw new ArgumentOutOfRangeException("row", "The row must not be negative.");
            return new ExcelRow(this, Sheet.GetRow(row));
        }

        public ExcelColumn easy_getColumnAt(int column)
        {
            if (column < 0) throw new ArgumentOutOfRangeException("column", "The column must not be negative.");
            return new ExcelColumn(this, column);
        }

        public ExcelCell easy_getCell(int row, int column)
        {
            return easy_getCellAt(row, column);
        }

        public ExcelCell easy_getCellAt(int row, int column)
        {
            if (row < 0 || column < 0) throw new ArgumentOutOfRangeException("row", "The cell reference must not be negative.");
            ExcelCell cell;
            if (!_cells.TryGetValue(new KeyValuePair<int, int>(row, column), out cell))
                _cells[new KeyValuePair<int, int>(row, column)] = cell = new ExcelCell(this, row, column);
            return cell;
        }

        public int MergeCellRangesCount()
        {
            return _merged.Count;
        }

        public int easy_getCellMergingFirstRow(int index) { return _merged[index].FirstRow; }

        public int easy_getCellMergingLastRow(int index) { return _merged[index].LastRow; }

        public int easy_getCellMergingFirstCol(int index) { return _merged[index].FirstColumn; }

        public int easy_getCellMergingLastCol(int index) { return _merged[index].LastColumn; }

        internal bool IsMerged(int row, int column)
        {
            return _merged.Exists(range => range.IsInRange(row, column));
        }
    }

    public class ExcelRow
    {
        private readonly ExcelTable _table;
        private readonly IRow _row;

        internal ExcelRow(ExcelTable table, IRow row)
        {
            _table = table;
            _row = row;
        }

        /// <summary>The height in pixels, -1 where the row keeps the default height.</summary>
        public int getHeight()
        {
            if (_row == null || _row.Height == _table.Sheet.DefaultRowHeight) return -1;
            return Drawings.DrawingObject.RowHeight(_table.Sheet, _row.RowNum);
        }

        public bool IsHiddenRow()
        {
            return _row != null && _row.ZeroHeight;
        }
    }

    public class ExcelColumn
    {
        private readonly ExcelTable _table;
        private readonly int _column;

        internal ExcelColumn(ExcelTable table, int column)
        {
            _table = table;
            _column = column;
        }

        /// <summary>The width in pixels, -1 where the column keeps the default width.</summary>
        public int getWidth()
        {
            if (_table.Sheet.GetColumnWidth(_column) == _table.Sheet.DefaultColumnWidth * 256) return -1;
            return Drawings.DrawingObject.ColumnWidth(_table.Sheet, _column);
        }

        public bool IsHiddenColumn()
        {
            return _table.Sheet.IsColumnHidden(_column);
        }
    }

    public class ExcelCell
    {
        private readonly ExcelTable _table;
        private readonly int _row;
        private readonly int _column;
        private string _formulaResult = "";
        private ExcelStyle _style;

        internal ExcelCell(ExcelTable table, int row, int column)
        {
            _table = table;
            _row = row;
            _column = column;
        }

        private ICell Cell
        {
            get
            {
                IRow row = _table.Sheet.GetRow(_row);
                return row == null ? null : row.GetCell(_column);
            }
        }

        private ExcelDocument Document
        {
            get { return _table.Worksheet.Document; }
        }

        private static string Text(CellType type, ICell cell)
        {
            switch (type)
            {
                case CellType.Numeric: return cell.NumericCellValue.ToString(CultureInfo.CurrentCulture);
                case CellType.String: return cell.StringCellValue;
                case CellType.Boolean: return cell.BooleanCellValue ? "TRUE" : "FALSE";
                case CellType.Error: return FormulaError.ForInt(cell.ErrorCellValue).String;
                default: return "";
            }
        }

        /// <summary>The stored value as text; a formula cell gives "=" and its formula.</summary>
        public string getValue()
        {
            ICell cell = Cell;
            if (cell == null) return "";
            if (cell.CellType == CellType.Formula) return "=" + cell.CellFormula;
            return Text(cell.CellType, cell);
        }

        /// <summary>Stores the text: "=..." as a formula, a number, TRUE / FALSE, or a string.</summary>
        public void setValue(string value)
        {
            ICell cell = Cell;
            if (cell == null)
            {
                if (value == "") return;
                IRow row = _table.Sheet.GetRow(_row) ?? _table.Sheet.CreateRow(_row);
                cell = row.CreateCell(_column);
            }
            double number;
            if (value == "")
                cell.SetCellType(CellType.Blank);
            else if (value.StartsWith("="))
                cell.SetCellFormula(value.Substring(1));
            else if (double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
                cell.SetCellValue(number);
            else if (value == "TRUE" || value == "FALSE")
                cell.SetCellValue(value == "TRUE");
            else
                cell.SetCellValue(value);
            Document.Evaluator.ClearAllCachedResultValues();
        }

        /// <summary>Computes the cell's formula in its worksheet; getFormulaResultValue then gives the result.</summary>
        public void calculateFormula(ExcelDocument document, ExcelWorksheet worksheet, ExcelWorksheet sheetOfCell,
            int firstRow, int firstColumn, int lastRow, int lastColumn, bool recalculate)
        {
            ICell cell = Cell;
            _formulaResult = "";
            if (cell == null || cell.CellType != CellType.Formula) return;
            CellValue result = document.Evaluate(evaluator => evaluator.Evaluate(cell));
            switch (result.CellType)
            {
                case CellType.Numeric: _formulaResult = result.NumberValue.ToString(CultureInfo.CurrentCulture); break;
                case CellType.String: _formulaResult = result.StringValue; break;
                case CellType.Boolean: _formulaResult = result.BooleanValue ? "TRUE" : "FALSE"; break;
                case CellType.Error: _formulaResult = FormulaError.ForInt(result.ErrorValue).String; break;
            }
        }

        /// <summary>The result of the formula: the one calculateFormula computed, else the one last computed for the sheet.</summary>
        public string getFormulaResultValue()
        {
            ICell cell = Cell;
            if (_formulaResult != "" || cell == null || cell.CellType != CellType.Formula) return _formulaResult;
            return Text(cell.CachedFormulaResultType, cell);
        }

        /// <summary>The value as Excel shows it with the cell's number format, formulas computed.</summary>
        public string getFormattedValue()
        {
            ICell cell = Cell;
            if (cell == null) return "";
            DataFormatter formatter = new DataFormatter(CultureInfo.CurrentCulture);
            if (cell.CellType != CellType.Formula) return formatter.FormatCellValue(cell);
            try { return Document.Evaluate(evaluator => formatter.FormatCellValue(cell, evaluator)); }
            catch (Exception) { }
            if (cell.CachedFormulaResultType != CellType.Numeric) return Text(cell.CachedFormulaResultType, cell);
            return formatter.FormatRawCellContents(cell.NumericCellValue, cell.CellStyle.DataFormat, cell.CellStyle.GetDataFormatString());
        }

        /// <summary>"numeric", "date", "string", "boolean", "error", or "" for an empty cell.</summary>
        public string getDataType()
        {
            ICell cell = Cell;
            if (cell == null) return "";
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric: return DateUtil.IsCellDateFormatted(cell) ? "date" : "numeric";
                case CellType.String: return "string";
                case CellType.Boolean: return "boolean";
                case CellType.Error: return "error";
                default: return "";
            }
        }

        public ExcelStyle getStyle()
        {
            return _style ?? (_style = ReadStyle());
        }

        private ExcelStyle ReadStyle()
        {
            ICell cell = Cell;
            ICellStyle style = cell != null ? cell.CellStyle : null;
            if (style == null)
            {
                IRow row = _table.Sheet.GetRow(_row);
                style = row != null ? row.RowStyle : null;
                // NPOI fails on a column without a style of its own: the default style serves then
                try { style = style ?? _table.Sheet.GetColumnStyle(_column); }
                catch (InvalidOperationException) { }
            }
            return ExcelStyle.Of(_table.Sheet.Workbook, style, _table.IsMerged(_row, _column));
        }

        public int getPattern()
        {
            return getStyle().Pattern;
        }

        public System.Drawing.Color getPatternColor()
        {
            return getStyle().PatternColor.Color;
        }

        public Themes.ThemeColor getPatternThemeColor()
        {
            return getStyle().PatternColor.Theme;
        }

        public System.Drawing.Color getForeground()
        {
            return getStyle().getForeground();
        }

        public Themes.ThemeColor getForegroundThemeColor()
        {
            return getStyle().getForegroundThemeColor();
        }

        public ExcelComment getComment()
        {
            ICell cell = Cell;
            IComment comment = cell != null ? cell.CellComment : null;
            return comment == null ? null : new ExcelComment(Document, comment);
        }

        /// <summary>True where the cell's text has runs in more than one format.</summary>
        public bool IsHTMLUsed()
        {
            ICell cell = Cell;
            return cell != null && cell.CellType == CellType.String && RichText.Runs(Document, cell).Count > 1;
        }

        /// <summary>The cell's text as HTML: one span a run, with its font, size and colour.</summary>
        public string getHTMLValue()
        {
            string html = "";
            foreach (RichText run in RichText.Runs(Document, Cell))
                html += run.ToHtml();
            return html;
        }
    }

    public class ExcelComment
    {
        private readonly string _text;
        private readonly RichText _format;
        private readonly IClientAnchor _anchor;

        internal ExcelComment(ExcelDocument document, IComment comment)
        {
            _text = comment.String.String;
            List<RichText> runs = RichText.Runs(document, comment.String);
            _format = runs[runs.Count - 1];
            try { _anchor = comment.ClientAnchor; } catch (Exception) { }
        }

        public string getText() { return _text; }

        public string getFont() { return _format.Font; }

        public int getFontSize() { return _format.Size; }

        public System.Drawing.Color getForeground() { return _format.Color.IsEmpty ? System.Drawing.Color.Black : _format.Color; }

        public bool IsBold() { return _format.Bold; }

        public bool IsItalic() { return _format.Italic; }

        /// <summary>The comment box's width in pixels.</summary>
        public int getWidth()
        {
            return _anchor == null ? 144 : Math.Max(1, _anchor.Col2 - _anchor.Col1) * 64 + (_anchor.Dx2 - _anchor.Dx1) / 9525;
        }

        /// <summary>The comment box's height in pixels.</summary>
        public int getHeight()
        {
            return _anchor == null ? 79 : Math.Max(1, _anchor.Row2 - _anchor.Row1) * 20 + (_anchor.Dy2 - _anchor.Dy1) / 9525;
        }
    }
}
