/*
 * Loads one sheet of an XLS or XLSX file with EasyXLS and turns a chosen rectangle of it into two
 * parallel DataTables for an ASP.NET GridView: dtValues holds each cell's formatted text, and
 * dtStyles holds one CellStyleData per cell with conditional formatting already applied.
 * LoadDataTableUsingFile runs the load and then sizes chart placements against dtStyles, and
 * BoundTheGridView binds the result. RowDataBound then runs once per grid row, reads dtStyles
 * back, turns chart and image URLs into images, collapses merged cells through MergeCells and the
 * merge-range lookups, and writes inline CSS. The calls share instance fields (the corner window,
 * xlsTable, xlsTheme, mergedChartCols, mergedCells), and the computed sizes are stored in Session.
 */
using System;
using System.Data;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using EasyXLS;
using EasyXLS.Drawings;
using EasyXLSDemoApp.EasyXLSGrid;
using System.Collections.Generic;
using EasyXLS.Util;
using EasyXLS.PivotTables;
using EasyXLS.Themes;
using System.Drawing;

namespace EasyXLSDemoApp.EasyXLSData
{
    /// <summary>
    /// An ASP.NET Page subclass, so Session and Server are available to the loading and binding
    /// code. One instance carries state from GetExcelDataTables into the later RowDataBound calls,
    /// so both must run on the same instance.
    /// </summary>
    public class EasyXLSGridData : System.Web.UI.Page
    {
        /// <summary>
        /// Widest visible row found so far, in summed column widths. It is never reset here, so
        /// repeated loads on one instance keep the largest width seen, and LoadDataTableUsingFile
        /// adds emptyCellWidth for each extra chart column.
        /// </summary>
        public int gridViewWidth;
        /// <summary>
        /// Used by RowDataBound as the CSS max-height in pixels for cells whose row height was not
        /// stored in the sheet.
        /// </summary>
        const double MAX_ROW_HEIGHT = 600;
        /// <summary>
        /// Fallback width and height used when EasyXLS reports -1 for a column width or row height,
        /// and for padding cells outside the populated table.
        /// </summary>
        public const int emptyCellWidth = 65;
        public const int emptyCellHeight = 21;

        /// <summary>
        /// Maps the visible row counter to the running total of row heights. For example, rows of
        /// height 21 and 30 give {0: 21, 1: 51}. The dictionary is stored in Session as
        /// GridViewHeight.
        /// </summary>
        Dictionary<int, double> gridViewRowHeight = new Dictionary<int, double>();

        /// <summary>
        /// Keyed by the grid row index passed to RowDataBound. Each list records the cells in that
        /// row that absorbed neighbours through merges or charts, and the list is passed to
        /// EasyXLSGridBorder.SetBorderColorStyle when later rows are bound.
        /// </summary>
        public Dictionary<Int32, List<CellSpan>> mergedCells = new Dictionary<Int32, List<CellSpan>>();
        /// <summary>
        /// Keyed by the original column position of a chart or image. Each value is {column span,
        /// row span, rows already handled}, and RowDataBound uses it to remove the cells that a
        /// chart covers in the rows below it.
        /// </summary>
        public Dictionary<int, Int32[]> mergedChartCols = new Dictionary<int, Int32[]>();
        /// <summary>
        /// One recorded span: the grid cell index, the running count of cells removed to its left
        /// so far, and the number of rows it covers.
        /// </summary>
        public struct CellSpan
        {
            public CellSpan(Int32 idx, Int32 cSpan, Int32 rSpan)
            {
                cellIndex = idx;
                columnSpan = cSpan;
                rowSpan = rSpan;
            }
            public Int32 cellIndex;
            public Int32 columnSpan;
            public Int32 rowSpan;
        }

        /// <summary>
        /// Index names that match the three-slot layout of the arrays stored in mergedChartCols:
        /// column span, row span and current row counter.
        /// </summary>
        public const int POSITION_COL_SPAN = 0;
        public const int POSITION_ROW_SPAN = 1;
        public const int POSITION_CURRENT_ROW = 2;

        /// <summary>
        /// Values compared with ExcelCondition.getConditionType. Only cell-value comparisons and
        /// formula expressions are evaluated, and any other condition type leaves the cell style
        /// unchanged.
        /// </summary>
        private const int CONDITION_CELLIS = 1;
        private const int CONDITION_EXPRESSION = 2;

        /// <summary>
        /// Values compared with ExcelCondition.getOperator in the CONDITION_CELLIS branch. Both
        /// range operators also read the second formula.
        /// </summary>
        private const int OPERATOR_BETWEEN = 1;
        private const int OPERATOR_NOT_BETWEEN = 2;
        private const int OPERATOR_EQUAL = 3;
        private const int OPERATOR_NOT_EQUAL = 4;
        private const int OPERATOR_GREATER_THAN = 5;
        private const int OPERATOR_LESS_THAN = 6;
        private const int OPERATOR_GREATER_OR_EQUAL = 7;
        private const int OPERATOR_LESS_OR_EQUAL = 8;

        /// <summary>
        /// The displayed window in zero-based sheet coordinates. X is a column and Y is a row, and
        /// the right and bottom corners are inclusive, because GetExcelDataTables iterates up to
        /// CellRightCorner + 1.
        /// </summary>
        private int _cellLeftCornerX;
        private int _cellLeftCornerY;
        private int _cellRightCornerX;
        private int _cellRightCornerY;
        /// <summary>
        /// Zero-based sheet index passed to easy_getSheetAt. getExcelDocument returns null when it
        /// is not below the sheet count.
        /// </summary>
        private int _sheetNumber;
        private string _filePath;
        /// <summary>
        /// When true, the window is clipped to the sheet's used rows and columns. When false, the
        /// full requested window is emitted and padded with empty cells.
        /// </summary>
        private bool _showOnlyPopulated;


        public int CellLeftCornerX
        {
            get { return _cellLeftCornerX; }
            set { _cellLeftCornerX = value; }
        }

        public int CellLeftCornerY
        {
            get { return _cellLeftCornerY; }
            set { _cellLeftCornerY = value; }
        }

        public int CellRightCornerX
        {
            get { return _cellRightCornerX; }
            set { _cellRightCornerX = value; }
        }

        public int CellRightCornerY
        {
            get { return _cellRightCornerY; }
            set { _cellRightCornerY = value; }
        }

        public int SheetNumber
        {
            get { return _sheetNumber; }
            set { _sheetNumber = value; }
        }

        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        public bool ShowOnlyPopulated
        {
            get { return _showOnlyPopulated; }
            set { _showOnlyPopulated = value; }
        }



        // Variables will contain the values to be displayed in the GridView
        public DataTable dtValues = new DataTable();
        // Variables will contain the styles(HTML) for each cell to be used in the GridView
        public DataTable dtStyles = new DataTable();
        // document containing the Excel Stream
        public ExcelDocument gridDataDocument = new ExcelDocument();
        // the table from the Excel Stream containing the values, styles, etc.
        public ExcelTable xlsTable = new ExcelTable();

        /// <summary>
        /// Theme of the loaded workbook. getExcelDocument sets it, and every later call to
        /// getObjectThemeVSNormalColor uses it to resolve theme colors.
        /// </summary>
        public ExcelTheme xlsTheme = new ExcelTheme();



        /// <summary>
        /// Picks the color to render. A theme color, when present, is resolved against the workbook
        /// theme and wins. Otherwise the plain color is used, or a default chosen by xlsType if
        /// that color is empty. For example, a "background" with no theme color and Color.Empty
        /// gives White, and an empty "border" stays Color.Empty. An unrecognised xlsType falls back
        /// to Black.
        /// </summary>
        public static Color getObjectThemeVSNormalColor(ThemeColor themeColor, Color color, ExcelTheme excelTheme, string xlsType)
        {
            Color colorDefault = Color.Black;
            switch (xlsType)
            {
                case "foreground":
                    colorDefault = Color.Black;
                    break;
                case "background":
                    colorDefault = Color.White;
                    break;
                case "pattern":
                    colorDefault = Color.White;
                    break;
                case "border":
                    colorDefault = Color.Empty;
                    break;
            }


            Color retColor = colorDefault;
            if (themeColor == null)
            {
                retColor = color;
                if (retColor.IsEmpty)
                    retColor = colorDefault;
            }
            else
            {

                retColor = themeColor.getColorForTheme(excelTheme);
            }
            return retColor;
        }


        /// <summary>
        /// Get the Excel Document given the Excel Stream
        /// </summary>
        /// <param name="pathToFile">path to the Excel File</param>
        /// <returns></returns>
        public ExcelDocument getExcelDocument(string pathToFile)
        {
            // Opens the file as XLS when easy_IsExcel accepts it and as XLSX otherwise. It reads
            // the name of the sheet at SheetNumber and, when that index is out of range, returns
            // null instead of a document. The theme is taken only when a document is returned.
            ExcelDocument xls;
            ExcelDocument xlsSaxDocument = new ExcelDocument();
            ExcelDocument xlsxSaxDocument = new ExcelDocument();
            bool isXlsx = false;

            string sheetName = "";

            // Only the document matching the detected format is loaded. The other stays empty and
            // is discarded by the selection below.
            if (xlsSaxDocument.easy_IsExcel(pathToFile))
            {
                xlsSaxDocument.easy_LoadXLSFile(pathToFile);

                int sheetNo = SheetNumber;

                // Out-of-range check. A SheetNumber at or above SheetCount nulls the document, so
                // callers receive null rather than a partly usable workbook.
                if (sheetNo < xlsSaxDocument.SheetCount())
                {
                    ExcelSheet sheet = xlsSaxDocument.easy_getSheetAt(sheetNo);
                    sheetName = sheet.getSheetName();
                }
                else
                {
                    xlsSaxDocument = null;
                }
            }
            else //assume it is xlsx
            {
                isXlsx = true;
                xlsxSaxDocument.easy_LoadXLSXFile(pathToFile);

                int sheetNo = SheetNumber;

                if (sheetNo < xlsxSaxDocument.SheetCount())
                {
                    ExcelSheet sheet = xlsxSaxDocument.easy_getSheetAt(sheetNo);
                    sheetName = sheet.getSheetName();
                }
                else
                {
                    xlsxSaxDocument = null;
                }
            }

            if (isXlsx)
            {
                xls = xlsxSaxDocument;
            }
            else
                xls = xlsSaxDocument;


            // xlsTheme keeps its previous value when the document is null.
            if (xls != null)
                xlsTheme = xls.getTheme();


            return xls;
        }



        /// <summary>
        /// This method will populate 2 DataTables; 1 containing the values, and the other one containing the styles and other details
        /// Having those 2 DataTables, we can populate the EasyXLSGrid
        /// </summary>
        /// <param name="pathToFile"></param>
        public int GetExcelDataTables(string pathToFile)
        {
            // Fills dtValues and dtStyles for the window set by the corner properties, in four
            // passes: it collects conditional-format expression formulas, creates one column pair
            // per displayed column, computes formulas, and then builds one value row and one style
            // row per visible sheet row. It returns gridViewWidth and stores height, width and row
            // count in Session. If the sheet is not an ExcelWorksheet, both tables are left
            // untouched.
            FilePath = pathToFile;
            // Counts emitted rows; it is also the key into gridViewRowHeight. Hidden rows
            // decrement it before the shared increment at the end of the loop, so they take no
            // slot.
            int rowsNo = 0;
            int posColSpan = 0;


            // Also sets xlsTheme. getExcelDocument returns null for an out-of-range SheetNumber,
            // so SheetNumber must be valid before this call.
            gridDataDocument = getExcelDocument(pathToFile);

            //get the current spreadsheet

            ExcelSheet sheet = gridDataDocument.easy_getSheetAt(SheetNumber);

            // Keys are int arrays {firstRow, firstCol, lastRow, lastCol, conditionIndex}.
            // Dictionary compares array keys by reference, so a later lookup must use the same
            // array instance that was stored here, which is why getTheRequiredList is used to
            // recover it.
            Dictionary<int[], EasyXLS.Util.List> dynamicReferenceList = new Dictionary<int[], EasyXLS.Util.List>();

            if (sheet is ExcelWorksheet)
            {
                ExcelWorksheet excWorkSheet = (ExcelWorksheet)sheet;
                xlsTable = excWorkSheet.easy_getExcelTable();
                int cfCount = excWorkSheet.ConditionalFormattingCount();
                if (excWorkSheet.PivotTableCount() > 0)
                {
                    for (int count = 0; count < excWorkSheet.PivotTableCount(); count++)
                    {
                        ExcelPivotTable pivotTable = excWorkSheet.easy_getPivotTableAt(count);
                    }
                }


                // Pre-pass over every conditional-format range. Expression conditions have their
                // formulas expanded once per range into per-cell reference lists, and the per-cell
                // pass later joins them into one formula for each cell.
                for (int index = 0; index < cfCount; index++)
                {
                    ExcelConditionalFormatting cond = excWorkSheet.easy_getConditionalFormattingAt(index);
                    int firstRow = cond.getFirstRow();
                    int lastRow = cond.getLastRow();
                    int firstCol = cond.getFirstColumn();
                    int lastCol = cond.getLastColumn();

                    EasyXLSGridFormula gridFormula = new EasyXLSGridFormula();
                    for (int condIndex = 0; condIndex < cond.ConditionCount(); condIndex++)
                    {
                        ExcelCondition condFormat = cond.getConditionAt(condIndex);
                        int conditionType = condFormat.getConditionType();
                        switch (conditionType)
                        {
                            case CONDITION_EXPRESSION:

                                // Spaces are stripped before the formula is expanded by
                                // EasyXLSGridFormula.getDynamicReferenceFormula.
                                string formula0 = condFormat.getFirstFormula().Replace(" ", "");
                                int[] thePosition = new int[] { firstRow, firstCol, lastRow, lastCol, condIndex };
                                dynamicReferenceList.Add(thePosition, gridFormula.getDynamicReferenceFormula(firstRow, firstCol, lastRow, lastCol, formula0, gridDataDocument, excWorkSheet, xlsTable));
                                break;
                        }
                    }


                }

                dtStyles.Columns.Clear();
                dtValues.Columns.Clear();
                int xlsRowNo = 0;
                // Exclusive upper bounds, clipped to the populated table. For example,
                // CellRightCornerY = 49 with RowCount 20 gives 20 rows; when ShowOnlyPopulated is
                // false the clipping is undone below and rows 20 to 49 become empty padding.
                xlsRowNo = CellRightCornerY + 1 > xlsTable.RowCount() ? xlsTable.RowCount() : CellRightCornerY + 1;

                int xlsColumnNo = 0;
                xlsColumnNo = CellRightCornerX + 1 > xlsTable.ColumnCount() ? xlsTable.ColumnCount() : CellRightCornerX + 1;

                if (!ShowOnlyPopulated)
                {
                    xlsColumnNo = CellRightCornerX + 1;
                    xlsRowNo = CellRightCornerY + 1;
                }


                // One column pair per displayed sheet column, so column i of both tables maps to
                // sheet column CellLeftCornerX + i. Value columns keep default names, and style
                // columns are named Col0, Col1, … and typed CellStyleData.
                for (int cIndex = 0; cIndex < xlsColumnNo - CellLeftCornerX; cIndex++)
                {
                    DataColumn dcValue = new DataColumn();
                    DataColumn dcStyle = new DataColumn("Col" + cIndex, typeof(CellStyleData));

                    dtStyles.Columns.Add(dcStyle);
                    dtValues.Columns.Add(dcValue);
                }

                // Formulas are computed before any cell is read, so getFormattedValue and getValue
                // return computed results for formula cells.
                excWorkSheet.easy_computeFormulas(gridDataDocument, false);

                for (int rIndex = CellLeftCornerY; rIndex < xlsRowNo; rIndex++)
                {
                    posColSpan = 0;

                    DataRow dr = dtValues.NewRow();
                    DataRow drStyle = dtStyles.NewRow();
                    bool hideRow = false;

                    int gridViewRowWidth = 0;
                    // Rows past the table's row count are padding: every displayed column gets an
                    // empty value and a default numeric style of emptyCellWidth by
                    // emptyCellHeight.
                    if (rIndex < xlsTable.RowCount())
                    {
                        ExcelRow excelRow = xlsTable.easy_getRowAt(rIndex);

                        // Hidden rows add nothing to either table and nothing to the height map. A
                        // hidden column leaves that row's value and style cell unset.
                        if (!excelRow.IsHiddenRow())
                        {

                            for (int cIndex = CellLeftCornerX; cIndex < xlsColumnNo; cIndex++)
                            {
                                CellStyleData cellStyleData = new CellStyleData();

                                if (cIndex < xlsTable.ColumnCount())
                                {
                                    ExcelColumn excelColumn = xlsTable.easy_getColumnAt(cIndex);

                                    if (!excelColumn.IsHiddenColumn())
                                    {
                                        ExcelCell excCell = xlsTable.easy_getCell(rIndex, cIndex);
                                        string cellType = excCell.getDataType();

                                        // The style is cloned, so conditional formatting below
                                        // changes only this copy and not the workbook's shared
                                        // style.
                                        ExcelStyle xlsStyle = excCell.getStyle().Clone();

                                        string format = xlsStyle.getFormat();

                                        int pattern = excCell.getPattern();

                                        Color xlsPattern = getObjectThemeVSNormalColor(excCell.getPatternThemeColor(), excCell.getPatternColor(), xlsTheme, "pattern");

                                        Color xlsForeground = getObjectThemeVSNormalColor(excCell.getForegroundThemeColor(), excCell.getForeground(), xlsTheme, "foreground");

                                        ExcelComment excComment = excCell.getComment();

                                        string htmlValue = "";

                                        if (excCell.IsHTMLUsed())
                                            htmlValue = excCell.getHTMLValue();

                                        // When the formatted value is #VALUE! but the raw value
                                        // parses as a date, the text shown comes from
                                        // EasyXLSGridFormat.ReturnUnreadableDateTimeValues with
                                        // the cell's number format. Otherwise the formatted value
                                        // is stored as is.
                                        if (excCell.getFormattedValue() == "#VALUE!")
                                        {
                                            DateTime date;
                                            if (DateTime.TryParse(excCell.getValue(), out date))
                                            {
                                                dr[cIndex - CellLeftCornerX] = EasyXLSGridFormat.ReturnUnreadableDateTimeValues(date, format);
                                            }
                                            else
                                                dr[cIndex - CellLeftCornerX] = excCell.getFormattedValue();
                                        }
                                        else
                                            dr[cIndex - CellLeftCornerX] = excCell.getFormattedValue();

                                        bool redPattern = false;
                                        // A number format containing [Red] marks the cell red only
                                        // when its raw value parses as a negative number.
                                        // Non-numeric text parses to 0 and is not marked.
                                        if (format.Contains("[Red]"))
                                        {
                                            double doubleValue = 0;
                                            double.TryParse(excCell.getValue(), out doubleValue);
                                            if (doubleValue < 0)
                                            {
                                                redPattern = true;
                                            }
                                        }

                                        bool isEmptyHeight = false;

                                        int cellHeight = excelRow.getHeight();

                                        int cellWidth = excelColumn.getWidth();


                                        // A height or width of -1 means none is stored. The empty
                                        // defaults are used then, and isEmptyHeight later tells
                                        // RowDataBound to use the max-height rule instead of a
                                        // fixed height.
                                        if (cellHeight == -1)
                                        {
                                            isEmptyHeight = true;
                                            cellHeight = emptyCellHeight;
                                        }


                                        if (cellWidth == -1)
                                            cellWidth = emptyCellWidth;

                                        // Only the first displayed column adds a height entry, so
                                        // each emitted row contributes once to the running total.
                                        if (cIndex == CellLeftCornerX)
                                        {
                                            if (rowsNo == 0)
                                                gridViewRowHeight.Add(rowsNo, cellHeight);
                                            else
                                                gridViewRowHeight.Add(rowsNo, gridViewRowHeight[rowsNo - 1] + cellHeight);
                                        }

                                        gridViewRowWidth += cellWidth;

                                        // Only the first conditional-format range that contains
                                        // the cell is consulted. Its conditions are tested in
                                        // order, and each true condition overwrites the style
                                        // attributes it carries, so later conditions win where
                                        // they overlap.
                                        ExcelConditionalFormatting excCondFormatting = CheckForConditionalFormatting(excWorkSheet, rIndex, cIndex);

                                        if (excCondFormatting != null)
                                        {
                                            for (int conditionCount = excCondFormatting.ConditionCount(), conditionIndex = 0; conditionIndex < conditionCount; conditionIndex++)
                                            {
                                                ExcelCondition excCondition = excCondFormatting.getConditionAt(conditionIndex);

                                                int conditionType = excCondition.getConditionType();
                                                int conditionOperator = excCondition.getOperator();
                                                string formula0 = excCondition.getFirstFormula();
                                                string formula1 = excCondition.getSecondFormula();
                                                bool isTrueCondition = false;


                                                object textCell = "";
                                                object numericCell = "";

                                                // A condition is evaluated only if at least one
                                                // formula is non-empty. The cell's value is read as
                                                // a number, and non-numeric values become 0.
                                                if (formula0 != "" || formula1 != "")
                                                {
                                                    double valueNumber = 0;
                                                    double.TryParse(excCell.getValue(), out valueNumber);

                                                    switch (conditionType)
                                                    {
                                                        case CONDITION_CELLIS:
                                                            switch (conditionOperator)
                                                            {
                                                                // Every CELLIS operator reads its comparison value
                                                                // from the text after the last '=' in the formula.
                                                                // For example, "=10" gives 10. When that text is not
                                                                // a number it is treated as a cell reference:
                                                                // element 0 of get2DCellElements is the column,
                                                                // element 1 is the row, and that cell's value is
                                                                // parsed, becoming 0 if it is not numeric.
                                                                case OPERATOR_LESS_OR_EQUAL:
                                                                    double comparison2 = 0;
                                                                    int equalIndex2 = formula0.LastIndexOf('=');
                                                                    if (!double.TryParse(formula0.Substring(equalIndex2 + 1), out comparison2))
                                                                    {

                                                                        string formula = formula0.Substring(equalIndex2 + 1);
                                                                        int col = FormulaParser.get2DCellElements(formula)[0];
                                                                        int row = FormulaParser.get2DCellElements(formula)[1];
                                                                        double.TryParse(xlsTable.easy_getCellAt(row, col).getValue(), out comparison2);
                                                                    }

                                                                    if (valueNumber <= comparison2)
                                                                        isTrueCondition = true;
                                                                    break;
                                                                case OPERATOR_GREATER_OR_EQUAL:
                                                                    double comparison = 0;
                                                                    int equalIndex1 = formula0.LastIndexOf('=');
                                                                    if (!double.TryParse(formula0.Substring(equalIndex1 + 1), out comparison))
                                                                    {

                                                                        string formula = formula0.Substring(equalIndex1 + 1);
                                                                        int col = FormulaParser.get2DCellElements(formula)[0];
                                                                        int row = FormulaParser.get2DCellElements(formula)[1];
                                                                        double.TryParse(xlsTable.easy_getCellAt(row, col).getValue(), out comparison);
                                                                    }

                                                                    if (valueNumber >= comparison)
                                                                        isTrueCondition = true;
                                                                    break;
                                                                case OPERATOR_LESS_THAN:

                                                                    double comparison0 = 0;
                                                                    int equalIndex0 = formula0.LastIndexOf('=');
                                                                    if (!double.TryParse(formula0.Substring(equalIndex0 + 1), out comparison0))
                                                                    {

                                                                        string formula = formula0.Substring(equalIndex0 + 1);
                                                                        int col = FormulaParser.get2DCellElements(formula)[0];
                                                                        int row = FormulaParser.get2DCellElements(formula)[1];
                                                                        double.TryParse(xlsTable.easy_getCellAt(row, col).getValue(), out comparison0);
                                                                    }

                                                                    if (valueNumber < comparison0)
                                                                        isTrueCondition = true;
                                                                    break;
                                                                case OPERATOR_GREATER_THAN:
                                                                    double comparison1 = 0;
                                                                    int equalIndex = formula0.LastIndexOf('=');
                                                                    if (!double.TryParse(formula0.Substring(equalIndex + 1), out comparison1))
                                                                    {

                                                                        string formula = formula0.Substring(equalIndex + 1);
                                                                        int col = FormulaParser.get2DCellElements(formula)[0];
                                                                        int row = FormulaParser.get2DCellElements(formula)[1];
                                                                        double.TryParse(xlsTable.easy_getCellAt(row, col).getValue(), out comparison1);
                                                                    }

                                                                    if (valueNumber > comparison1)
                                                                        isTrueCondition = true;
                                                                    break;
                                                                case OPERATOR_NOT_EQUAL:
                                                                    double comparison3 = 0;
                                                                    int equalIndex3 = formula0.LastIndexOf('=');
                                                                    if (!double.TryParse(formula0.Substring(equalIndex3 + 1), out comparison3))
                                                                    {

                                                                        string formula = formula0.Substring(equalIndex3 + 1);
                                                                        int col = FormulaParser.get2DCellElements(formula)[0];
                                                                        int row = FormulaParser.get2DCellElements(formula)[1];
                                                                        double.TryParse(xlsTable.easy_getCellAt(row, col).getValue(), out comparison3);
                                                                    }

                                                                    if (valueNumber != comparison3)
                                                                        isTrueCondition = true;
                                                                    break;
                                                                case OPERATOR_EQUAL:
                                                                    double comparison4 = 0;
                                                                    int equalIndex4 = formula0.LastIndexOf('=');
                                                                    if (!double.TryParse(formula0.Substring(equalIndex4 + 1), out comparison4))
                                                                    {

                                                                        string formula = formula0.Substring(equalIndex4 + 1);
                                                                        int col = FormulaParser.get2DCellElements(formula)[0];
                                                                        int row = FormulaParser.get2DCellElements(formula)[1];
                                                                        double.TryParse(xlsTable.easy_getCellAt(row, col).getValue(), out comparison4);
                                                                    }

                                                                    if (valueNumber == comparison4)
                                                                        isTrueCondition = true;
                                                                    break;
                                                                // "Not between" is true only strictly outside [A,
                                                                // B], where A comes from the first formula and B
                                                                // from the second.
                                                                case OPERATOR_NOT_BETWEEN:
                                                                    double comparisonA = 0;
                                                                    double comparisonB = 0;
                                                                    int equalIndex5 = formula0.LastIndexOf('=');
                                                                    if (!double.TryParse(formula0.Substring(equalIndex5 + 1), out comparisonA))
                                                                    {

                                                                        string formula = formula0.Substring(equalIndex5 + 1);
                                                                        int col = FormulaParser.get2DCellElements(formula)[0];
                                                                        int row = FormulaParser.get2DCellElements(formula)[1];
                                                                        double.TryParse(xlsTable.easy_getCellAt(row, col).getValue(), out comparisonA);
                                                                    }

                                                                    if (!double.TryParse(formula1.Substring(formula1.LastIndexOf('=') + 1), out comparisonB))
                                                                    {

                                                                        string formula = formula1.Substring(formula1.LastIndexOf('=') + 1);
                                                                        int col = FormulaParser.get2DCellElements(formula)[0];
                                                                        int row = FormulaParser.get2DCellElements(formula)[1];
                                                                        double.TryParse(xlsTable.easy_getCellAt(row, col).getValue(), out comparisonB);
                                                                    }

                                                                    if (valueNumber < comparisonA || valueNumber > comparisonB)
                                                                        isTrueCondition = true;
                                                                    break;
                                                                // "Between" is inclusive at both ends. With bounds 5
                                                                // and 10, the values 5 and 10 both match and 10.5
                                                                // does not.
                                                                case OPERATOR_BETWEEN:
                                                                    double comparison6 = 0;
                                                                    double comparison7 = 0;

                                                                    int equalIndex6 = formula0.LastIndexOf('=');

                                                                    if (!double.TryParse(formula0.Substring(formula0.LastIndexOf('=') + 1), out comparison6))
                                                                    {

                                                                        string formula = formula0.Substring(equalIndex6 + 1);
                                                                        int col = FormulaParser.get2DCellElements(formula)[0];
                                                                        int row = FormulaParser.get2DCellElements(formula)[1];
                                                                        double.TryParse(xlsTable.easy_getCellAt(row, col).getValue(), out comparison6);
                                                                    }

                                                                    if (!double.TryParse(formula1.Substring(formula1.LastIndexOf('=') + 1), out comparison7))
                                                                    {

                                                                        string formula = formula1.Substring(formula1.LastIndexOf('=') + 1);
                                                                        int col = FormulaParser.get2DCellElements(formula)[0];
                                                                        int row = FormulaParser.get2DCellElements(formula)[1];
                                                                        double.TryParse(xlsTable.easy_getCellAt(row, col).getValue(), out comparison7);
                                                                    }

                                                                    if (valueNumber >= comparison6 && valueNumber <= comparison7)
                                                                        isTrueCondition = true;
                                                                    break;
                                                            }
                                                            break;
                                                        case CONDITION_EXPRESSION:
                                                            EasyXLSGridFormula gridFormula = new EasyXLSGridFormula();
                                                            // Recovers the stored key array for this cell's
                                                            // range and condition. thePosition[0] and [1] are
                                                            // the range's first row and column.
                                                            int[] thePosition = gridFormula.getTheRequiredList(rIndex, cIndex, conditionIndex, dynamicReferenceList);

                                                            EasyXLS.Util.List dynamicReferenceFormula = dynamicReferenceList[thePosition];
                                                            string expressionFormula = "";
                                                            // Builds the cell's own formula from string pieces
                                                            // and per-cell reference grids. Each grid is indexed
                                                            // by the offset from the range's top-left, so a
                                                            // range starting at row 2, column 1 gives cell (5,
                                                            // 3) the entry [3, 2].
                                                            foreach (object referenceFormula in dynamicReferenceFormula)
                                                            {
                                                                if (referenceFormula is string)
                                                                    expressionFormula += referenceFormula;
                                                                else
                                                                {
                                                                    expressionFormula += ((string[,])referenceFormula)[rIndex - thePosition[0], cIndex - thePosition[1]];
                                                                }
                                                            }

                                                            // Cell (0, 0) is borrowed as scratch space. Its
                                                            // value is saved, replaced by the expression,
                                                            // calculated and read, then restored, and that order
                                                            // must be kept or the first cell's value would be
                                                            // lost.
                                                            string oldCellRef0 = xlsTable.easy_getCellAt(0, 0).getValue();
                                                            xlsTable.easy_getCellAt(0, 0).setValue(expressionFormula);
                                                            xlsTable.easy_getCellAt(0, 0).calculateFormula(gridDataDocument, excWorkSheet, excWorkSheet, 0, 0, 0, 0, true);
                                                            string string0 = xlsTable.easy_getCellAt(0, 0).getFormulaResultValue();
                                                            xlsTable.easy_getCellAt(0, 0).setValue(oldCellRef0);


                                                            bool isBoolean = false;
                                                            bool isNumber0 = false;
                                                            double number0 = 0;
                                                            int intNumber = 0;
                                                            // Reading the result: "True" counts as true and
                                                            // "False" as false. Other text is true when it
                                                            // parses as a non-zero integer, for example "1". A
                                                            // non-integer number such as "2.5" is true only if
                                                            // it equals the cell's numeric value, and "0" is
                                                            // true only when that value is 0.
                                                            if (!bool.TryParse(string0, out isBoolean))
                                                            {
                                                                if (double.TryParse(string0, out number0))
                                                                {
                                                                    isNumber0 = true;
                                                                }

                                                                if (int.TryParse(string0, out intNumber))
                                                                {
                                                                    isBoolean = intNumber != 0;
                                                                }

                                                            }


                                                            double cellValue = 0;
                                                            double.TryParse(xlsTable.easy_getCellAt(rIndex, cIndex).getValue(), out cellValue);

                                                            if (isBoolean)
                                                            {
                                                                isTrueCondition = true;
                                                            }
                                                            else if (isNumber0 && cellValue == number0)
                                                            {
                                                                isTrueCondition = true;
                                                            }
                                                            else
                                                                isTrueCondition = false;

                                                            break;
                                                    }

                                                    if (isTrueCondition)
                                                    {
                                                        // Each border side resolves its color through the
                                                        // theme, and an empty color is kept empty. The
                                                        // side's line style is copied together with the
                                                        // color.
                                                        if (excCondition.ContainsBorderFormatting())
                                                        {
                                                            Color color1 = getObjectThemeVSNormalColor(excCondition.getTopThemeColor_Border(), excCondition.getTopColor_Border(), xlsTheme, "border");

                                                            xlsStyle.setTopColor_Border(color1);
                                                            xlsStyle.setTopStyle_Border(excCondition.getTopStyle_Border());

                                                            Color color2 = getObjectThemeVSNormalColor(excCondition.getBottomThemeColor_Border(), excCondition.getBottomColor_Border(), xlsTheme, "border");

                                                            xlsStyle.setBottomColor_Border(color2);
                                                            xlsStyle.setBottomStyle_Border(excCondition.getBottomStyle_Border());

                                                            Color color3 = getObjectThemeVSNormalColor(excCondition.getLeftThemeColor_Border(), excCondition.getLeftColor_Border(), xlsTheme, "border");

                                                            xlsStyle.setLeftColor_Border(color3);
                                                            xlsStyle.setLeftStyle_Border(excCondition.getLeftStyle_Border());

                                                            Color color4 = getObjectThemeVSNormalColor(excCondition.getRightThemeColor_Border(), excCondition.getRightColor_Border(), xlsTheme, "border");

                                                            xlsStyle.setRightColor_Border(color4);
                                                            xlsStyle.setRightStyle_Border(excCondition.getRightStyle_Border());
                                                        }

                                                        if (excCondition.ContainsFontFormatting())
                                                        {
                                                            xlsStyle.setUnderlineStyle(excCondition.getUnderlineStyle());
                                                            xlsStyle.setBold(excCondition.IsBold());
                                                            xlsStyle.setItalic(excCondition.IsItalic());
                                                            xlsStyle.setStrikethrough(excCondition.IsStrikethrough());

                                                            Color fontColor = getObjectThemeVSNormalColor(excCondition.getForegroundThemeColor(), excCondition.getForeground(), xlsTheme, "foreground");

                                                            xlsStyle.setForeground(fontColor);

                                                            // When the cell carries HTML, the first "(...)"
                                                            // fragment is replaced with the condition's font
                                                            // color as "(R,G,B)". For example, a red font turns
                                                            // "(0,0,0)" into "(255,0,0)".
                                                            if (htmlValue != "")
                                                            {
                                                                int colorBeginPosition = htmlValue.IndexOf("(");
                                                                int colorEndPosition = htmlValue.IndexOf(")");
                                                                string styleColor = htmlValue.Substring(colorBeginPosition, colorEndPosition - colorBeginPosition + 1);

                                                                htmlValue = htmlValue.Replace(styleColor, "(" + fontColor.R + "," + fontColor.G + "," + fontColor.B + ")");
                                                            }
                                                        }


                                                        // A pattern fill changes both the style background
                                                        // and xlsPattern, which is the color passed to
                                                        // CellStyleData as the pattern color.
                                                        if (excCondition.ContainsPatternFormatting())
                                                        {

                                                            Color color1 = getObjectThemeVSNormalColor(excCondition.getBackgroundThemeColor(), excCondition.getBackground(), xlsTheme, "background");
                                                            xlsPattern = color1;
                                                            xlsStyle.setBackground(color1);
                                                        }
                                                    }

                                                }
                                            }

                                        }

                                        // Stores everything the binding stage needs. RowDataBound
                                        // later reads this object back from dtStyles by row and
                                        // column.
                                        cellStyleData.PopulateValues(xlsStyle, cellType, cellWidth, isEmptyHeight, cellHeight, redPattern, xlsPattern, excComment, htmlValue);

                                    }
                                }
                                else
                                {
                                    // Columns past the table's column count get the same empty
                                    // padding as padding rows.
                                    dr[cIndex - CellLeftCornerX] = "";
                                    bool autoSize = false;
                                    cellStyleData.PopulateValues(null, ("numeric"), emptyCellWidth, autoSize, emptyCellHeight, false, Color.Empty, null, "");
                                }



                                drStyle[cIndex - CellLeftCornerX] = cellStyleData;

                            }


                        }
                        else
                        {
                            rowsNo--;
                            hideRow = true;
                        }
                    }
                    else
                    {
                        for (int cIndex = CellLeftCornerX; cIndex < CellRightCornerX + 1; cIndex++)
                        {
                            CellStyleData cellStyleData = new CellStyleData();
                            dr[cIndex - CellLeftCornerX] = "";
                            bool autoSize = false;
                            cellStyleData.PopulateValues(null, "numeric", emptyCellWidth, autoSize, emptyCellHeight, false, Color.Empty, null, "");
                            drStyle[cIndex - CellLeftCornerX] = cellStyleData;
                        }
                    }
                    if (!hideRow)
                    {
                        dtStyles.Rows.Add(drStyle);
                        dtValues.Rows.Add(dr);
                        // Only emitted rows are compared for the widest row, and padding rows add
                        // 0 width.
                        if (gridViewWidth < gridViewRowWidth)
                            gridViewWidth = gridViewRowWidth;
                    }
                    rowsNo++;
                }

                Session.Add("GridViewHeight", gridViewRowHeight);
                Session.Add("GridViewWidth", gridViewWidth);
                Session.Add("GridViewRowsNo", rowsNo);

            }

            // Returns the field, so the value can include widths from earlier loads on this
            // instance.
            return gridViewWidth;
        }



        /// <summary>
        /// Binding the Values of the Excel Document on the grid 
        /// </summary>
        public void BoundTheGridView(GridView grvEasyXLSGrid, DataTable values)
        {
            // Adds one BoundField per DataTable column, appending to any columns the GridView
            // already has, then binds. Data binding triggers the row events that call
            // RowDataBound.
            foreach (DataColumn dtcValue in values.Columns)
            {
                BoundField bfield = new BoundField();
                bfield.DataField = dtcValue.ColumnName;
                bfield.HeaderText = dtcValue.ColumnName;
                grvEasyXLSGrid.Columns.Add(bfield);
            }

            grvEasyXLSGrid.DataSource = values;
            grvEasyXLSGrid.DataBind();
        }

        /// <summary>
        /// Returns the first conditional-format range whose inclusive row and column bounds contain
        /// the cell, or null if none does. Overlapping ranges after the first are never seen.
        /// </summary>
        ExcelConditionalFormatting CheckForConditionalFormatting(ExcelWorksheet excWorkSheet, int rowNo, int colNo)
        {
            int count = excWorkSheet.ConditionalFormattingCount();

            for (int cIndex = 0; cIndex < count; cIndex++)
            {
                ExcelConditionalFormatting excCondition = excWorkSheet.easy_getConditionalFormattingAt(cIndex);

                int firstRow = excCondition.getFirstRow();
                int lastRow = excCondition.getLastRow();
                int firstCol = excCondition.getFirstColumn();
                int lastCol = excCondition.getLastColumn();

                if (rowNo >= firstRow && rowNo <= lastRow && colNo >= firstCol &&
                    colNo <= lastCol)
                {
                    return excCondition;
                }
            }

            return null;
        }

        /// <summary>
        /// Collapses one merge at grid cell cellIdx. The sheet cell is found from the window origin
        /// plus the row and page offset and the columns already removed (mergeCellsNo). It returns
        /// {grid cells removed, extra rows spanned}. For a range B2:D4, the top-left cell gets
        /// ColumnSpan 3 and RowSpan 3, the two cells after it are removed, and {2, 2} is returned.
        /// A cell below the top in column B removes three cells starting at itself and returns {3,
        /// 0}. An unmerged style returns {0, 0}.
        /// </summary>
        protected Int32[] MergeCells(GridView grvXLS, GridViewRow grRow, EasyXLS.ExcelStyle style, int cellIdx, Int32 rowNo, Int32 rowOnTable, Int32 mergeCellsNo)
        {
            Int32[] cSpan = new Int32[2];

            Int32 toReduce = 0;
            Int32 spannedCols = 0;
            Int32 spannedRows = 0;

            bool isMergedCol = style.IsMergeCell();

            if (isMergedCol)
            {
                // Two lookups: the range whose top-left is exactly this cell, and the range whose
                // first column is this column with the row inside it. When both match, the column
                // count comes from the second lookup.
                int mergingRangeIdx = getTheIndexOfMergingRange(CellLeftCornerY + rowNo + rowOnTable, CellLeftCornerX + cellIdx + mergeCellsNo, xlsTable);
                int mergingColsIdx = getTheIndexOfFirstColMergingRange(CellLeftCornerY + rowNo + rowOnTable, CellLeftCornerX + cellIdx + mergeCellsNo, xlsTable);

                if (mergingRangeIdx >= 0)
                {
                    spannedCols = getMergingAreaColumnsCount(mergingRangeIdx, xlsTable);
                    spannedRows = getMergingAreaRowsCount(mergingRangeIdx, xlsTable);
                }

                if (mergingColsIdx >= 0)
                {
                    spannedCols = getMergingAreaColumnsCount(mergingColsIdx, xlsTable);
                }

                if (spannedRows > 0)
                    grRow.Cells[cellIdx].RowSpan = spannedRows;

                if (spannedCols > 0)
                {

                    // At a top-left cell the neighbours to its right are removed, and the cell
                    // itself stays to carry the spans.
                    if (mergingRangeIdx >= 0)
                    {
                        grRow.Cells[cellIdx].ColumnSpan = spannedCols;
                        toReduce += (spannedCols - 1);
                        // just remove the cell, no need to create it, because it already exists.
                        for (int index = 1; index < spannedCols; index++)
                        {
                            if (cellIdx + 1 < grRow.Cells.Count)
                            {
                                grRow.Cells.RemoveAt(cellIdx + 1);
                            }
                        }
                    }
                    else // only the first column contains merging of rows; next columns do not have formatting once the first one is checked
                    {
                        // Below the top row the cell itself is covered by the row span from above,
                        // so it is removed together with the rest of the range's width. The cell
                        // now at cellIdx is the next sheet column, which is why RowDataBound calls
                        // this method again.
                        toReduce += spannedCols;
                        for (int indexer = 1; indexer <= spannedCols; indexer++)
                        {
                            if (cellIdx < grRow.Cells.Count)
                            {
                                grRow.Cells.RemoveAt(cellIdx);
                            }
                        }
                    }


                }

            }

            cSpan[0] = (toReduce > 0 ? toReduce : 0);
            // The row span is returned minus one, as the rows beyond the current one.
            cSpan[1] = (spannedRows > 0 ? (spannedRows - 1) : spannedRows);


            return cSpan;
        }


        /// <summary>
        /// Index of the first merge range whose top-left corner is exactly (row, column), or -1 if
        /// none.
        /// </summary>
        public int getTheIndexOfMergingRange(int nRowNumber, int nColumnNumber, ExcelTable xlsTable)
        {


            for (int index = 0; index < xlsTable.MergeCellRangesCount(); index++)
            {


                if (nRowNumber == xlsTable.easy_getCellMergingFirstRow(index) && nColumnNumber == xlsTable.easy_getCellMergingFirstCol(index))
                    return index;
            }
            return -1;
        }

        /// <summary>
        /// Index of the first merge range that spans more than one column and contains (row,
        /// column) within its inclusive bounds, or -1 if none.
        /// </summary>
        public int checkAnyColumnMerge(int nRowNumber, int nColumnNumber, ExcelTable xlsTable)
        {
            for (int index = 0; index < xlsTable.MergeCellRangesCount(); index++)
            {
                if (xlsTable.easy_getCellMergingLastCol(index) - xlsTable.easy_getCellMergingFirstCol(index) > 0)
                {

                    if (nRowNumber <= xlsTable.easy_getCellMergingLastRow(index) && nRowNumber >= xlsTable.easy_getCellMergingFirstRow(index)
                        && nColumnNumber <= xlsTable.easy_getCellMergingLastCol(index) && nColumnNumber >= xlsTable.easy_getCellMergingFirstCol(index))
                        return index;

                }
            }
            return -1;
        }

        /// <summary>
        /// Index of the first merge range whose first column equals the column and whose inclusive
        /// row span contains the row. The top-left cell matches too, or -1 is returned.
        /// </summary>
        public int getTheIndexOfFirstColMergingRange(int nRowNumber, int nColumnNumber, ExcelTable xlsTable)
        {
            for (int index = 0; index < xlsTable.MergeCellRangesCount(); index++)
            {
                if (nRowNumber >= xlsTable.easy_getCellMergingFirstRow(index) && nColumnNumber == xlsTable.easy_getCellMergingFirstCol(index)
                    && nRowNumber <= xlsTable.easy_getCellMergingLastRow(index))
                    return index;
            }
            return -1;
        }


        public int getMergingAreaColumnsCount(int nIndex, ExcelTable xlsTable)
        {


            // Both bounds are inclusive, so first column 2 and last column 4 give 3 columns. The
            // row count below works the same way.
            int spannedCols = (xlsTable.easy_getCellMergingLastCol(nIndex) - xlsTable.easy_getCellMergingFirstCol(nIndex)) + 1;

            return spannedCols;
        }

        public int getMergingAreaRowsCount(int nIndex, ExcelTable xlsTable)
        {

            int spannedRows = (xlsTable.easy_getCellMergingLastRow(nIndex) - xlsTable.easy_getCellMergingFirstRow(nIndex)) + 1;

            return spannedRows;
        }

        /// <summary>
        /// The height of the row
        /// Set the style  of every cell
        /// Set the chart
        /// </summary>
        /// <param name="grvXLS">the GridView containing the Excel Document</param>
        /// <param name="grRow"> represent the row on the GridView</param>
        /// <param name="rowNo">grRow index</param>
        /// <param name="pageIndex">in case if a page is selected</param>
        /// <param name="dtChart">DataTable containing the chart objects</param>
        public void RowDataBound(GridView grvXLS, GridViewRow grRow, int rowNo, int pageIndex, DataTable dtChart)
        {
            // Styles one GridView row. It first removes cells covered by charts placed in earlier
            // rows, then turns chart and image URLs into images that absorb their neighbours, and
            // then, for ordinary cells, collapses merges and builds inline CSS from the matching
            // dtStyles entry. toReduce maps a grid cell index to its dtStyles column, and
            // toIncrease maps it to the original column position used as the mergedChartCols key.
            int prevNo = 0;
            // prevNo converts a row within the page into a dtStyles row. For example, PageSize 20
            // on page index 2 makes grid row 3 read dtStyles row 43.
            if (pageIndex > 0)
                prevNo = grvXLS.PageSize * pageIndex;

            pageIndex = pageIndex + 1;
            // used in case if some cells are merged and will span more than 1 cell(horizontally -"colspan")
            int toReduce = 0;
            //used for retaining the actual column index after we have increased(because of the columns spanned for the cells that are merged horizonally - colspan)
            int toIncrease = 0;
            int drIndex = 0;
            List<CellSpan> rowSpans = new List<CellSpan>();
            for (int cIndex = 0; cIndex < grRow.Cells.Count; cIndex++)
            {
                int actualCellIndex = cIndex;


                // While a chart registered at this original column still has rows to cover, its
                // colSpan cells are removed here, skipping other chart or image cells. Its row
                // counter then advances and both offsets move by colSpan. Once the counter reaches
                // the row span, the entry is removed. For a chart of 3 columns by 2 rows
                // registered as {3, 2, 1}, the next row removes three cells and counts 2, and the
                // row after that drops the entry.
                while (CheckIfAnyMergedCellsHere(cIndex + toIncrease))
                {
                    if (mergedChartCols[cIndex + toIncrease][2] < mergedChartCols[cIndex + toIncrease][1])
                    {
                        for (int index = 1; index <= mergedChartCols[cIndex + toIncrease][0]; index++)
                        {
                            if (cIndex < grRow.Cells.Count && !grRow.Cells[cIndex].Text.Contains("EasyXLSChartFiles") && !grRow.Cells[cIndex].Text.Contains("EasyXLSImage"))
                            {
                                grRow.Cells.RemoveAt(cIndex);
                            }
                        }
                        int indexOfCell = mergedChartCols[cIndex + toIncrease][1];
                        mergedChartCols[cIndex + toIncrease][2]++;
                        toReduce += mergedChartCols[cIndex + toIncrease][0];
                        toIncrease += mergedChartCols[cIndex + toIncrease][0];
                        // The third value recorded is the chart's row span, taken from slot 1 of
                        // the entry.
                        rowSpans.Add(new CellSpan(actualCellIndex, toReduce, indexOfCell));
                        actualCellIndex++;
                    }
                    else
                    {
                        mergedChartCols.Remove((cIndex + toIncrease));
                    }
                }

                if ((cIndex >= 0) && (cIndex < grRow.Cells.Count))
                {
                    // A cell whose text contains ChartFiles or EasyXLSImage holds an image URL.
                    // The text becomes an Image control, and the spans are looked up in dtChart by
                    // that URL.
                    if ((grRow.Cells[cIndex].Text.Contains("ChartFiles")) || (grRow.Cells[cIndex].Text.Contains("EasyXLSImage")))
                    {
                        System.Web.UI.WebControls.Image img = new System.Web.UI.WebControls.Image();
                        img.ImageUrl = grRow.Cells[cIndex].Text;
                        img.ID = "imgChart";
                        ChartData chData = ChartData.FindChartByURL(grRow.Cells[cIndex].Text, dtChart);
                        int colSpan = chData.ColSpan;
                        int rowSpan = chData.RowSpan;

                        grRow.Cells[cIndex].ColumnSpan = colSpan;
                        grRow.Cells[cIndex].RowSpan = rowSpan;

                        double cellWidth = grRow.Cells[cIndex].Width.Value;


                        // A chart is registered only at its first row, with the row counter set to
                        // 1, so the rows below can remove the cells it covers.
                        if (!CheckIfAnyMergedCellsHere(cIndex + toIncrease))
                            mergedChartCols.Add((cIndex + toIncrease), new int[] { colSpan, rowSpan, 1 });

                        int index;
                        // Absorbs the next colSpan - 1 cells unless they hold another chart or
                        // image, adding each one's width from dtStyles, or emptyCellWidth when it
                        // lies beyond the table.
                        for (index = 1; index <= colSpan - 1; index++)
                        {
                            if ((cIndex + 1 < grRow.Cells.Count) && !grRow.Cells[cIndex + 1].Text.Contains("EasyXLSChartFiles") && !grRow.Cells[cIndex + 1].Text.Contains("EasyXLSImage"))
                            {
                                if (rowNo + prevNo < dtStyles.Rows.Count && cIndex + toReduce + index < dtStyles.Columns.Count)
                                {
                                    int prevColWidth = ((CellStyleData)dtStyles.Rows[rowNo + prevNo][cIndex + toReduce + index]).XlsWidth;
                                    cellWidth += prevColWidth;
                                }
                                else
                                {
                                    cellWidth += EasyXLSGridData.emptyCellWidth;
                                }
                                grRow.Cells.RemoveAt(cIndex + 1);
                            }
                        }

                        grRow.Cells[cIndex].Controls.Add(img);

                        grRow.Cells[cIndex].Width = (int)cellWidth;
                        img.Width = System.Web.UI.WebControls.Unit.Percentage(100);
                        img.Height = System.Web.UI.WebControls.Unit.Percentage(100);
                        grRow.Cells[cIndex].Style.Add("vertical-align", "middle");
                        grRow.Cells[cIndex].Style.Add("text-align", "center");
                        grRow.Cells[cIndex].Style.Add("horizontal-align", "center");

                        // After the loop, index equals colSpan, so a 3-column chart moves both
                        // offsets by 2 whether or not every neighbour was removed. A span of 1 or
                        // less moves them by 0.
                        toReduce += (index - 1);
                        toIncrease += (index - 1);
                    }
                }



                // just apply format for the cells that do not have charts, will be used for those cells only!
                if ((cIndex >= 0) && (cIndex < grRow.Cells.Count))
                {
                    if ((!grRow.Cells[cIndex].Text.Contains("ChartFiles")) && !grRow.Cells[cIndex].Text.Contains("EasyXLSImage"))
                    {
                        // Styling applies only when the mapped dtStyles row and column exist, so
                        // padding columns from charts and rows past the data keep their default
                        // look.
                        if (dtStyles.Columns.Count > cIndex + toReduce && dtStyles.Rows.Count > rowNo + prevNo)
                        {
                            // if the current actual first column is different than -1 and merging is -1,
                            // meaning that we have a column merging and we need to increase verticalSpan with 1
                            int mergingColIdx = getTheIndexOfFirstColMergingRange(rowNo + prevNo, cIndex + toReduce, xlsTable);
                            int mergingRowIdx = getTheIndexOfMergingRange(rowNo + prevNo, cIndex + toReduce, xlsTable);
                            // When the cell lies in a merge range's first column but is not its
                            // top-left, drIndex becomes positive. It is never reset within the
                            // row, so every later cell in the row takes its style from the shifted
                            // column.
                            if (mergingColIdx >= 0 && mergingRowIdx < 0)
                            {
                                drIndex++;
                            }

                            #region Apply Format For Specific Cell
                            CellStyleData cellStyleData = (CellStyleData)dtStyles.Rows[rowNo + prevNo][cIndex + toReduce];

                            if (!CellStyleData.IsEmptyStyleCell(cellStyleData))
                            {

                                #region CellStyleData contains HTML
                                // The HTML is wrapped in a div and the cell's text replaced. The
                                // size rewrite is stored back into the shared CellStyleData, and
                                // repeating it changes nothing, because " font-size=" no longer
                                // contains " size=".
                                if (cellStyleData.HtmlValue != "")
                                {
                                    cellStyleData.HtmlValue = cellStyleData.HtmlValue.Replace(" size=", " font-size=");
                                    grRow.Cells[cIndex].Text = "<div>" + cellStyleData.HtmlValue + "</div>";
                                }

                                #endregion
                                // retain the style
                                ExcelStyle excStyle1 = cellStyleData.XlsStyle.Clone();
                                // excStyle1 and excComments come from the cell's own column before
                                // any merge collapses it.
                                ExcelComment excComments = cellStyleData.XlsComments;
                                #region Verify if the cell contains any ExcelStyle object
                                if (excStyle1 != null)
                                {
                                    int spannedCols = 0;
                                    Int32[] cSpan;
                                    Int32[] total = new Int32[2];

                                    // MergeCells is repeated while it removes cells. Each pass
                                    // adds the removed count to toReduce, so the next lookup moves
                                    // to the following sheet column. total keeps the sums for the
                                    // border calculation.
                                    do
                                    {
                                        cSpan = MergeCells(grvXLS, grRow, excStyle1, cIndex, rowNo, prevNo, toReduce);
                                        spannedCols = cSpan[0];
                                        total[0] += cSpan[0];
                                        total[1] += cSpan[1];
                                        if (spannedCols != 0)
                                        {
                                            toReduce += spannedCols;
                                            rowSpans.Add(new CellSpan(cIndex, toReduce, cSpan[1]));
                                        }
                                    } while (spannedCols > 0);


                                    // After collapsing, the style is read from the column that now
                                    // sits at this grid cell, which can differ from the one read
                                    // above.
                                    if (cIndex + toReduce < dtStyles.Columns.Count)
                                    {
                                        cellStyleData = (CellStyleData)dtStyles.Rows[rowNo + prevNo][cIndex + toReduce];
                                        if (cellStyleData.XlsStyle != null)
                                        {

                                            ExcelStyle excStyle = cellStyleData.XlsStyle.Clone();
                                            string excDataType = cellStyleData.XlsDataType;
                                            int excWidth = cellStyleData.XlsWidth;
                                            int excHeight = cellStyleData.XlsHeight;
                                            bool formatRed = cellStyleData.IsFormatRed;
                                            Color patternColor = cellStyleData.PatternColor;
                                            string cmStyle = "";

                                            ExcelComment comments;
                                            // The comment from the original column takes priority,
                                            // and the one from the shifted column is used only if
                                            // it has none.
                                            if (excComments != null)
                                            {
                                                comments = excComments;
                                            }
                                            else
                                            {
                                                comments = cellStyleData.XlsComments;
                                            }

                                            #region Comments Style
                                            /**
                                                 * just apply styling for comments
                                                 **/
                                            if (comments != null)
                                            {
                                                // The tooltip uses the comment's font, point size,
                                                // color, weight, style and pixel dimensions. The
                                                // font name is HTML-encoded, and the text goes
                                                // through ReplaceForTooltip.
                                                string font = comments.getFont();
                                                string fontSize = comments.getFontSize().ToString();
                                                Color fontColor = comments.getForeground();
                                                string fgRed = fontColor.R.ToString();
                                                string fgGreen = fontColor.G.ToString();
                                                string fgBlue = fontColor.B.ToString();
                                                string commentWidth = comments.getWidth().ToString();
                                                string commentHeight = comments.getHeight().ToString();
                                                string fontBold = (comments.IsBold() == true ? "bold" : "normal");
                                                string fontItalic = (comments.IsItalic() == true ? "italic" : "normal");


                                                string commentTooltip = "<div class='tooltip' style='" +
                                                    "color:rgb(" + fgRed + "," + fgGreen + "," + fgBlue + "); " +
                                                    "font-family:" + Server.HtmlEncode(font) + "; " +
                                                    "font-size:" + fontSize + "pt; " +
                                                    "font-weight:" + fontBold + "; " +
                                                    "font-style:" + fontItalic + "; " +
                                                    "width:" + commentWidth + "px; " +
                                                    "height:" + commentHeight + "px;" +
                                                    "'>" + ReplaceForTooltip(comments.getText()) +
                                                    "</div>";
                                                // Draws a 7 by 7 pixel marker image in the top-right
                                                // corner of a cell that has a comment. cmStyle
                                                // starts from this string, and the font, alignment
                                                // and border rules are added later.
                                                cmStyle = "background-image: url(../EasyXLSImage/comment.gif);" +
                                                        "background-repeat:no-repeat; " +
                                                        "background-position:right top;" +
                                                        "background-size:7px 7px;";
                                                grRow.Cells[cIndex].CssClass = "tdComment";
                                                grRow.Cells[cIndex].Text = grRow.Cells[cIndex].Text + commentTooltip;
                                            }
                                            #endregion

                                            ExcelStyle excStyle2;
                                            // When drIndex is positive, the shifted column's style
                                            // is used, and otherwise the cell's own column style.
                                            if (drIndex > 0)
                                            {
                                                excStyle2 = excStyle.Clone();
                                            }
                                            else
                                                excStyle2 = excStyle1.Clone();


                                            Color xlsBackgroundColorToUse = getObjectThemeVSNormalColor(excStyle2.getBackgroundThemeColor(), excStyle2.getBackground(), xlsTheme, "background");
                                            grRow.Cells[cIndex].BackColor = xlsBackgroundColorToUse;

                                            // Any pattern color other than pure white (255, 255,
                                            // 255) replaces the themed background.
                                            if ((!(patternColor.R == 255 && patternColor.G == 255) || !(patternColor.B == 255)))
                                            {
                                                grRow.Cells[cIndex].BackColor = patternColor;
                                            }

                                            string cssStyle = "<span style='";
                                            double gridViewHeight = grRow.Height.Value;
                                            // For cells with no stored row height, only a
                                            // max-height of MAX_ROW_HEIGHT is applied, with inline
                                            // display. Other cells get the row's own height as
                                            // both height and max-height, with block display, and
                                            // overflow is hidden in both cases.
                                            if (cellStyleData.XlsAutoSizeHeight)
                                            {
                                                gridViewHeight = EasyXLSGridData.MAX_ROW_HEIGHT;
                                                cssStyle = cssStyle +
                                                    "max-height:" + gridViewHeight + "px;display:inline;overflow:hidden;'>";
                                            }
                                            else
                                            {
                                                cssStyle = cssStyle +
                                                    "height:" + grRow.Height + ";" +
                                                    "max-height:" + gridViewHeight + "px;display:block;overflow:hidden;" +
                                                    "'>";
                                            }

                                            grRow.Cells[cIndex].Text = cssStyle + grRow.Cells[cIndex].Text + "</span>";

                                            if (dtStyles.Columns.Count > cIndex + toReduce)
                                            {

                                                // The three EasyXLSGridBorder strings are joined
                                                // into one CSS string. The border rule receives both
                                                // the shifted and original styles, the offsets, the
                                                // merge totals, drIndex and mergedCells from earlier
                                                // rows.
                                                cmStyle = cmStyle +
                                                    EasyXLSGridBorder.SetFontAttributes(grRow, excStyle2, cIndex, formatRed, xlsTheme) +
                                                    EasyXLSGridBorder.SetAlignment(grRow, excStyle2, cIndex, excDataType) +
                                                    EasyXLSGridBorder.SetBorderColorStyle(grvXLS, grRow, excStyle, excStyle1, cIndex, rowNo, prevNo, toReduce, total[0], total[1], dtStyles, drIndex, mergedCells, xlsTheme);

                                                if (grRow.Cells.Count > cIndex + 1)
                                                {
                                                    // if the next cell is empty(has a &nbsp; text) and the current one is not empty(has a &nbsp; text)
                                                    // we can add the overflow style to the current cell
                                                    if ((grRow.Cells[cIndex + 1].Text == "&nbsp;") && (grRow.Cells[cIndex].Text != "&nbsp;"))
                                                        cmStyle = cmStyle + "overflow: visible;";
                                                    else
                                                        cmStyle = cmStyle + "overflow: hidden;";
                                                }

                                            }

                                            // add style for the cell
                                            grRow.Cells[cIndex].Attributes["Style"] = EasyXLSGridBorder.RemoveRepeatedStyles(cmStyle);
                                        }
                                    }
                                }
                                #endregion
                            }
                        }
                        #endregion

                        //so the cell will display on FireFox as in IE as \r\n is not recognized!
                        if (cIndex < grRow.Cells.Count)
                        {
                            grRow.Cells[cIndex].Text = grRow.Cells[cIndex].Text.Replace("\r\n", "<br/>");
                        }

                    }
                }

            }
            // Dictionary.Add throws if rowNo is already present, so each grid row index can be
            // recorded only once per instance.
            mergedCells.Add(rowNo, rowSpans);

        }

        /// <summary>
        /// Linear search of the mergedChartCols keys for an exact column position.
        /// </summary>
        private bool CheckIfAnyMergedCellsHere(int colPosition)
        {
            foreach (int key in mergedChartCols.Keys)
            {
                if (key == colPosition)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// verify if the document(Excel Stream) does contain images or not
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public bool DoesFileContainImages(ExcelDocument document, int sheetNo)
        {
            // True only when the sheet at sheetNo is a worksheet with at least one image. Other
            // sheet types return false.
            bool containsFile = false;
            int imgsNo = 0;
            ExcelSheet sheet = document.easy_getSheetAt(sheetNo);
            if (sheet is ExcelWorksheet)
            {
                ExcelWorksheet excWorkSheet = (ExcelWorksheet)sheet;
                imgsNo = excWorkSheet.ImageCount();
                if (imgsNo > 0)
                    containsFile = true;
            }
            return containsFile;
        }


        /// <summary>
        /// verify if the document(Excel Stream) does contain charts or not
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public bool DoesFileContainCharts(ExcelDocument document, int sheetNo)
        {
            // True for a worksheet with at least one chart, and always true for a chart sheet.
            bool containsFile = false;
            int chartsNo = 0;
            ExcelSheet sheet = document.easy_getSheetAt(sheetNo);
            if (sheet is ExcelWorksheet)
            {
                ExcelWorksheet excWorkSheet = (ExcelWorksheet)sheet;
                chartsNo = excWorkSheet.ChartCount();
                if (chartsNo > 0)
                    containsFile = true;
            }

            if (sheet is ExcelChartSheet)
            {
                chartsNo = 1;
                containsFile = true;
            }

            return containsFile;
        }

        public string ReplaceForTooltip(string strTooltip)
        {

            // Encoding comes first, so the <br> tags added next stay markup while the comment text
            // stays literal. \r\n is replaced before \n so no stray \r is left.
            strTooltip = Server.HtmlEncode(strTooltip);
            strTooltip = strTooltip.Replace("\r\n", @"<br>");
            strTooltip = strTooltip.Replace("\n", @"<br>");
            return strTooltip;
        }

        /// <summary>
        /// The data tables that will be used on the GridView must be set
        /// </summary>
        /// <param name="pathToFile"></param>
        /// <param name="grvEasyXLSGrid"></param>
        public DataTable LoadDataTableUsingFile(string pathToFile, GridView grvEasyXLSGrid, DataTable dtCharting)
        {
            // GetExcelDataTables must run first, because the chart span calculations below read
            // dtStyles and xlsTable.
            GetExcelDataTables(pathToFile);

            for (int rowIndex = 0; rowIndex < dtCharting.Rows.Count; rowIndex++)
            {
                for (int colIndex = 0; colIndex < dtCharting.Columns.Count; colIndex++)
                {
                    // Empty cells of dtCharting are skipped, and every other cell is cast to
                    // ChartData.
                    if (dtCharting.Rows[rowIndex][colIndex].ToString() != "")
                    {
                        ChartData chData = (ChartData)dtCharting.Rows[rowIndex][colIndex];
                        chData.ColSpan = chData.GetChartColSpan(dtStyles, chData.RowPosition, chData.ColPosition, xlsTable);
                        chData.RowSpan = chData.GetChartRowSpan(dtStyles, chData.RowPosition, chData.ColPosition, xlsTable);
                    }
                }
            }

            DataTable retTable = new DataTable();

            // With chart columns present, ChartData.CreateOne returns a combined table built from
            // dtValues and dtCharting. Otherwise dtValues itself is returned.
            if (dtCharting.Columns.Count > 0)
            {
                retTable = ChartData.CreateOne(dtValues, dtCharting, CellLeftCornerX, CellLeftCornerY);
            }
            else
            {
                retTable = dtValues;
            }

            // Each column that the returned table has beyond dtValues widens the grid by
            // emptyCellWidth. For example, 5 value columns and a 7-column result add 130.
            for (int i = dtValues.Columns.Count; i < retTable.Columns.Count; i++)
            {
                gridViewWidth = gridViewWidth + EasyXLSGridData.emptyCellWidth;
            }

            return retTable;
        }
    }
}
