/*
 * Describes a chart placed on a worksheet grid by zero-based row and column position, pixel size
 * and the number of cells it spans, plus static helpers over a DataTable whose non-empty cells
 * each hold a ChartData. CreateOne merges such a chart table with a value table into one grid
 * holding a chart URL or a value in each cell. It first calls FindTheLastRowAndColumn and passes
 * the table indices it returns to FindTheMaximumSpan to learn how far the charts reach.
 * GetChartColSpan and GetChartRowSpan turn the chart's size into a cell count from the widths and
 * heights in a styles table, and a merged range at the chart's cell takes precedence.
 */
using System;
using System.Data;
using System.Linq;
using EasyXLS;
using EasyXLSDemoApp.EasyXLSGrid;

namespace EasyXLSDemoApp.EasyXLSData
{
    public class ChartData
    {
        int _rowPosition = 0;
        int _colPosition = 0;
        string _chartURL = null;
        double _chartWidth;
        double _chartHeight;
        int _colSpan;
        int _rowSpan;
        /// <summary>
        /// Width and height assumed for any cell lying outside the styles table.
        /// </summary>
        const int emptyCellWidth = 65;
        const int emptyCellHeight = 21;

        public int RowPosition
        {
            get { return _rowPosition; }
            set { _rowPosition = value; }
        }

        public int ColPosition
        {
            get { return _colPosition; }
            set { _colPosition = value; }
        }

        public string ChartURL
        {
            get { return _chartURL; }
            set { _chartURL = value; }
        }

        public double ChartWidth
        {
            get { return _chartWidth; }
            set { _chartWidth = value; }
        }

        public double ChartHeight
        {
            get { return _chartHeight; }
            set { _chartHeight = value; }
        }

        public int RowSpan
        {
            get { return _rowSpan; }
            set { _rowSpan = value; }
        }

        public int ColSpan
        {
            get { return _colSpan; }
            set { _colSpan = value; }
        }

        public ChartData(string chartUrl, int rowPos, int colPos, double chartWidth, double chartHeight)
        {
            ChartURL = chartUrl;
            RowPosition = rowPos;
            ColPosition = colPos;
            ChartWidth = chartWidth;
            ChartHeight = chartHeight;
        }
        /// <summary>
        /// Placeholder with an empty URL and -1 for position and size, while spans stay 0;
        /// FindChartByURL returns it when no chart matches.
        /// </summary>
        public ChartData()
        {
            ChartURL = "";
            RowPosition = -1;
            ColPosition = -1;
            ChartWidth = -1;
            ChartHeight = -1;
        }
        /// <summary>
        /// A cell whose text is empty, such as DBNull, counts as no chart, and any other cell is
        /// cast to ChartData. Returns the largest RowPosition with the table row and column where
        /// it was found, then the largest ColPosition with its table row and column. Strict
        /// comparisons keep the first chart on a tie, and with no charts all six values are -1.
        /// </summary>
        public static int[] FindTheLastRowAndColumn(DataTable dtCharts)
        {
            int[] maxValue = new int[6];
            int maxRowPos = -1;
            int maxRowPosRowIdx = -1;
            int maxRowPosColIdx = -1;
            int maxColPos = -1;
            int maxColPosRowIdx = -1;
            int maxColPosColIdx = -1;
            for (int i = 0; i < dtCharts.Rows.Count; i++)
            {
                for (int j = 0; j < dtCharts.Columns.Count; j++)
                {
                    if (dtCharts.Rows[i][j].ToString() != "")
                    {
                        ChartData cd = (ChartData)dtCharts.Rows[i][j];
                        if (maxRowPos < cd.RowPosition)
                        {
                            maxRowPos = cd.RowPosition;
                            maxRowPosRowIdx = i;
                            maxRowPosColIdx = j;
                        }
                        if (maxColPos < cd.ColPosition)
                        {
                            maxColPos = cd.ColPosition;
                            maxColPosRowIdx = i;
                            maxColPosColIdx = j;
                        }
                    }
                }
            }
            maxValue[0] = maxRowPos;
            maxValue[1] = maxRowPosRowIdx;
            maxValue[2] = maxRowPosColIdx;
            maxValue[3] = maxColPos;
            maxValue[4] = maxColPosRowIdx;
            maxValue[5] = maxColPosColIdx;
            return maxValue;
        }
        /// <summary>
        /// Reads the RowSpan of the chart at the first table cell and the ColSpan of the chart at
        /// the second; a negative row index, as produced when there are no charts, gives 0 for that
        /// span.
        /// </summary>
        public static int[] FindTheMaximumSpan(DataTable dtCharts, int chartRowIdxForRowSpan, int chartColIdxForRowSpan, int chartRowIdxForColSpan, int chartColIdxForColSpan)
        {

            int maxColSpan = 0;
            int maxRowSpan = 0;

            int[] maxValue = new int[2];

            if (chartRowIdxForRowSpan >= 0)
                maxRowSpan = ((ChartData)dtCharts.Rows[chartRowIdxForRowSpan][chartColIdxForRowSpan]).RowSpan;
            if (chartRowIdxForColSpan >= 0)
                maxColSpan = ((ChartData)dtCharts.Rows[chartRowIdxForColSpan][chartColIdxForColSpan]).ColSpan;

            maxValue[0] = maxRowSpan;
            maxValue[1] = maxColSpan;

            return maxValue;
        }

        /// <summary>
        /// Searches row by row for the first chart anchored exactly at (idxI, idxJ) and returns its
        /// URL, or an empty string; the flag ends the outer loop after the inner one breaks.
        /// </summary>
        public static string CheckIfChartAtPosition(int idxI, int idxJ, DataTable dtChart)
        {
            string chartURL = "";
            bool found = false;
            foreach (DataRow r in dtChart.Rows)
            {
                for (int i = 0; i < dtChart.Columns.Count; i++)
                {
                    if (r[i].ToString() != "")
                    {
                        ChartData cd = (ChartData)r[i];
                        int rowPosition = cd.RowPosition;
                        int colPosition = cd.ColPosition;
                        if (rowPosition == idxI && colPosition == idxJ)
                        {
                            chartURL = cd.ChartURL;

                            found = true;
                            break;
                        }
                    }
                }
                if (found == true)
                    break;
            }
            return chartURL;
        }
        /// <summary>
        /// Returns a field-by-field copy of the first chart with this URL, so editing the result
        /// leaves the table unchanged.
        /// </summary>
        public static ChartData FindChartByURL(string URL, DataTable dtChart)
        {
            ChartData data = new ChartData();
            bool found = false;
            foreach (DataRow r in dtChart.Rows)
            {
                for (int i = 0; i < dtChart.Columns.Count; i++)
                {
                    if (r[i].ToString() != "")
                    {
                        ChartData cd = (ChartData)r[i];
                        string chartURL = cd.ChartURL;
                        if (chartURL == URL)
                        {
                            data.ChartHeight = cd.ChartHeight;
                            data.ChartURL = cd.ChartURL;
                            data.ChartWidth = cd.ChartWidth;
                            data.ColPosition = cd.ColPosition;
                            data.RowPosition = cd.RowPosition;
                            data.ColSpan = cd.ColSpan;
                            data.RowSpan = cd.RowSpan;
                            found = true;
                            break;
                        }
                    }
                }
                if (found == true)
                    break;
            }
            return data;
        }
        /// <summary>
        /// This function aims to merge the value datatable and chart datatable.
        /// So after the merging one datatable should be returned.
        /// </summary>
        public static DataTable CreateOne(DataTable dtValue, DataTable dtCharts, int cellLeftCornerX, int cellLeftCornerY)
        {

            // Result columns run from cellLeftCornerX to the farther extent of the values or the
            // charts, and rows likewise from cellLeftCornerY; the value table's first cell sits at
            // the corner, while chart positions are absolute grid coordinates.
            DataTable dt = new DataTable();
            int[] maxValue = FindTheLastRowAndColumn(dtCharts);
            int maxRowPosRowIdx = maxValue[1];
            int maxRowPosColIdx = maxValue[2];
            int maxColPosRowIdx = maxValue[4];
            int maxColPosColIdx = maxValue[5];

            int[] maxSpan = FindTheMaximumSpan(dtCharts, maxRowPosRowIdx, maxRowPosColIdx, maxColPosRowIdx, maxColPosColIdx);
            int maxRowPos = maxValue[0];
            int maxColPos = maxValue[3];
            int maxChartRowSpan = maxSpan[0];
            int maxChartColSpan = maxSpan[1];

            // Extent is position plus span, using the chart farthest down and the chart farthest
            // right.
            int maxColPosWithSpan = maxColPos + maxChartColSpan;
            int maxRowPosWithSpan = maxRowPos + maxChartRowSpan;

            int dtValRow = dtValue.Rows.Count; //number of total rows
            int dtValCol = dtValue.Columns.Count; //the number of total columns

            int maxColumnCount = 0;
            int maxRowCount = 0;

            // Example: cellLeftCornerX 2 with three value columns reaches 5, and a chart at column
            // 4 spanning 3 reaches 7, so grid columns 2 to 6 give five result columns. With no
            // charts the chart extent is -1 and the values decide.
            maxColumnCount = maxColPosWithSpan > cellLeftCornerX + dtValCol ? maxColPosWithSpan : cellLeftCornerX + dtValCol;
            maxRowCount = maxRowPosWithSpan > cellLeftCornerY + dtValRow ? maxRowPosWithSpan : cellLeftCornerY + dtValRow;

            //Add columns
            for (int i = cellLeftCornerX; i < maxColumnCount; i++)
            {
                DataColumn dc = new DataColumn();
                dt.Columns.Add(dc);
            }

            for (int j = cellLeftCornerY; j < maxRowCount; j++)
            {
                // Each cell takes a chart anchored there first, then the value at the offset into
                // dtValue, else an empty string; cells a chart covers beyond its anchor still get
                // values. Every cell rescans the whole chart table.
                DataRow row = dt.NewRow();
                for (int i = cellLeftCornerX; i < maxColumnCount; i++)
                {
                    string chart = "";
                    chart = CheckIfChartAtPosition(j, i, dtCharts);

                    if (chart != "")
                        row[i - cellLeftCornerX] = chart;
                    else
                    {
                        if ((j - cellLeftCornerY) < dtValue.Rows.Count && (i - cellLeftCornerX) < dtValue.Columns.Count)
                        {
                            row[i - cellLeftCornerX] = dtValue.Rows[j - cellLeftCornerY][i - cellLeftCornerX];
                        }
                        else
                        {
                            row[i - cellLeftCornerX] = "";
                        }
                    }
                }
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Subtracts each column's width on row rowNo from ChartWidth; a partly covered last column
        /// counts only when the chart fills more than 80 percent of it. A merged range whose
        /// top-left cell is exactly (rowNo, colNo) replaces the count with its column count.
        /// </summary>
        public int GetChartColSpan(DataTable dtStyles, int rowNo, int colNo, ExcelTable xlsTable)
        {
            double chartWidthBack = ChartWidth;

            int col = 0;
            int chartColSpan = 0;
            // Runs while width remains, zero included, so it always consumes one column past the
            // chart's width.
            while (chartWidthBack >= 0)
            {
                int width = emptyCellWidth;
                if (colNo + col < dtStyles.Columns.Count && rowNo < dtStyles.Rows.Count)
                    width = ((CellStyleData)dtStyles.Rows[rowNo][colNo + col]).XlsWidth;

                chartWidthBack = chartWidthBack - width;
                chartColSpan++;
                col++;
            }
            //check for the last cell 
            int lastCellWidth = emptyCellWidth;
            if (colNo + col - 1 < dtStyles.Columns.Count && rowNo < dtStyles.Rows.Count)
                lastCellWidth = ((CellStyleData)dtStyles.Rows[rowNo][colNo + col - 1]).XlsWidth;

            // Example with 65-wide columns: width 125 leaves -5 after two columns, 5 < 13 adds
            // one, and 2 is returned; width 150 leaves -45 after three, adds nothing, and also
            // returns 2.
            if (-1 * chartWidthBack < lastCellWidth - 0.8 * lastCellWidth)
                chartColSpan++;

           // check for merging cells
            if (rowNo < dtStyles.Rows.Count && colNo < dtStyles.Columns.Count)
            {
                for (int i = 0; i < xlsTable.MergeCellRangesCount(); i++)
                {
                    if (xlsTable.easy_getCellMergingFirstCol(i) == colNo && xlsTable.easy_getCellMergingFirstRow(i) == rowNo)
                        return (xlsTable.easy_getCellMergingLastCol(i) - xlsTable.easy_getCellMergingFirstCol(i) + 1);
                }
            }
            return chartColSpan - 1;
        }

        /// <summary>
        /// Subtracts row heights from ChartHeight until none remains, so any partly covered row
        /// counts fully; a merged range starting exactly at (rowNo, colNo) replaces the count with
        /// its row count.
        /// </summary>
        public int GetChartRowSpan(DataTable dtStyles, int rowNo, int colNo, ExcelTable xlsTable)
        {
            double chartHeightBack = ChartHeight;

            int i = 0;
            int chartRowSpan = 0;
            // Strict test: height 42 over 21-high rows gives 2, height 50 gives 3, and 0 or less
            // gives 0.
            while (chartHeightBack > 0)
            {
                int height = emptyCellHeight;
                // Heights come from column 0 of each style row, whatever colNo is.
                if (rowNo + i < dtStyles.Rows.Count && colNo < dtStyles.Columns.Count)
                    height = ((CellStyleData)dtStyles.Rows[rowNo + i][0]).XlsHeight;

                chartHeightBack = chartHeightBack - height;
                chartRowSpan++;
                i++;
            }

            // check for merging cells
            if (rowNo < dtStyles.Rows.Count && colNo < dtStyles.Columns.Count)
            {
                for (int j = 0; j < xlsTable.MergeCellRangesCount(); j++)
                {
                    if (xlsTable.easy_getCellMergingFirstCol(j) == colNo && xlsTable.easy_getCellMergingFirstRow(j) == rowNo)
                        return (xlsTable.easy_getCellMergingLastRow(j) - xlsTable.easy_getCellMergingFirstRow(j) + 1);
                }
            }
            return chartRowSpan;
        }
    }
}
