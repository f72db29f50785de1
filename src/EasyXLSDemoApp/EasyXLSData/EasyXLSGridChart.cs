/*
 * Renders the charts and embedded pictures of a loaded workbook as PNG files and arranges them as
 * a grid for a web page. DrawCharts finds the charts and images that start inside a requested cell
 * range, sorts them top to bottom and left to right, and calls getChartFromSheet for each chart.
 * That method reads the EasyXLS chart model (fills, fonts, axes, series ranges, legend, gradient)
 * and builds a System.Web.UI.DataVisualization.Charting Chart through the small translation
 * helpers and type predicates. Files are written under folders named by UserSession, and each
 * DataTable cell holds a ChartData with the relative URL, position and size.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.DataVisualization.Charting;
using System.Data;
using System.Collections.Generic;

using EasyXLS;
using EasyXLS.Charts;
using EasyXLS.Themes;
using EasyXLSDemoApp.EasyXLSData;
using System.Drawing;


namespace EasyXLSDemoApp.EasyXLSData
{
    /// <summary>
    /// Keeps per-instance state that the methods share: UserSession picks the output folders for
    /// both chart and image files, and isXLSXFile is reset and set again on every call to
    /// getExcelDocument.
    /// </summary>
    public class EasyXLSGridChart
    {
        #region Global Properties
        /// <summary>
        /// Pixel height given to each value-axis label when the automatic Y interval is worked out
        /// in getChartFromSheet: a chart 300 high is split into floor(300 / 30) = 10 label slots.
        /// </summary>
        private const double AXIS_LABEL_SPACE_PX = 30.0;
        /// <summary>
        /// Point size used for the chart title when the workbook leaves the title size automatic;
        /// an explicit size from the font format replaces it.
        /// </summary>
        private const int CHART_TITLE_AUTOMATIC_FONT_SIZE = 18;
        /// <summary>
        /// Title style used when the workbook leaves the title font style automatic; an explicit
        /// style, built by getFontStyle, replaces it.
        /// </summary>
        private const FontStyle CHART_TITLE_AUTOMATIC_FONT_STYLE = FontStyle.Bold;

        /// <summary>
        /// Records whether the last getExcelDocument call went through the XLSX loader; it is
        /// overwritten by every load, so it only describes the most recent file.
        /// </summary>
        private bool isXLSXFile = false;
        /// <summary>
        /// Steps for the automatic Y interval: the leading digit of the raw interval is raised to
        /// 1, 2 or 5 times its place value, or to the next power of ten when the digit is 5 or
        /// more.
        /// </summary>
        private int[] automaticInterval = new int[] { 1, 2, 5 };

        // Default values for cells
        public const int emptyCellWidth = 65;
        /// <summary>
        /// Fallback row height, with emptyCellWidth above as the fallback column width, used when a
        /// row or column is missing from the table or reports -1, so the anchor-offset percentages
        /// in DrawCharts never divide by zero.
        /// </summary>
        public const int emptyCellHeight = 21;

        //the user session for naming the charts' files for this user
        public string UserSession = "";
        #endregion

        #region Excel constants
        /// <summary>
        /// Named numeric codes for values the EasyXLS getters return as plain integers (chart type,
        /// tick label position, tick mark, legend placement, split type), so every switch and
        /// comparison in the class can use names instead of bare numbers.
        /// </summary>
        private static class InteropObjects
        {
            /// <summary>
            /// Chart types are grouped in blocks of ten per family (columns from 0, bars from 10,
            /// lines from 20 and so on); range tests such as xlLine..xl3DLine and
            /// xlXYScatter..xlXYScatterSmoothNoMarkers rely on this grouping, so a new code must
            /// stay inside its family's block.
            /// </summary>
            public static class xlChartType
            {
                public const int xlColumnClustered = 0;
                public const int xlColumnStacked = 1;
                public const int xlColumnStacked100 = 2;
                public const int xl3DColumnClustered = 3;
                public const int xl3DColumnStacked = 4;
                public const int xl3DColumnStacked100 = 5;
                public const int xl3DColumn = 6;

                public const int xlBarClustered = 10;
                public const int xlBarStacked = 11;
                public const int xlBarStacked100 = 12;
                public const int xl3DBarClustered = 13;
                public const int xl3DBarStacked = 14;
                public const int xl3DBarStacked100 = 15;

                /// <summary>
                /// Codes 20 to 26 form the line block; getChartFromSheet treats this whole range as
                /// line types when it picks the automatic X axis minimum, and 20 to 25 when it
                /// applies the thicker line width.
                /// </summary>
                public const int xlLine = 20;
                public const int xlLineStacked = 21;
                public const int xlLineStacked100 = 22;
                public const int xlLineMarkers = 23;
                public const int xlLineMarkersStacked = 24;
                public const int xlLineMarkersStacked100 = 25;
                public const int xl3DLine = 26;

                public const int xlPie = 30;
                public const int xl3DPie = 31;
                public const int xlPieOfPie = 32;
                public const int xlPieExploded = 33;
                public const int xl3DPieExploded = 34;
                public const int xlBarOfPie = 35;

                /// <summary>
                /// Codes 40 to 44 form the scatter block; categories for these types are read as
                /// integers rather than text.
                /// </summary>
                public const int xlXYScatter = 40;
                public const int xlXYScatterLines = 41;
                public const int xlXYScatterLinesNoMarkers = 42;
                public const int xlXYScatterSmooth = 43;
                public const int xlXYScatterSmoothNoMarkers = 44;

                public const int xlArea = 50;
                public const int xlAreaStacked = 51;
                public const int xlAreaStacked100 = 52;
                public const int xl3DArea = 53;
                public const int xl3DAreaStacked = 54;
                public const int xl3DAreaStacked100 = 55;

                public const int xlDoughnut = 60;
                public const int xlDoughnutExploded = 61;

                public const int xlRadar = 70;
                public const int xlRadarMarkers = 71;
                public const int xlRadarFilled = 72;

                public const int xlSurface = 80;
                public const int xlSurfaceWireframe = 81;
                public const int xlSurfaceTopView = 82;
                public const int xlSurfaceTopViewWireframe = 83;

                public const int xlBubble = 90;
                public const int xlBubble3DEffect = 91;

                /// <summary>
                /// The four stock codes decide how many workbook series feed the price channels and
                /// whether a volume series is drawn.
                /// </summary>
                public const int xlStockHLC = 100;
                public const int xlStockOHLC = 101;
                public const int xlStockVHLC = 102;
                public const int xlStockVOHLC = 103;

                public const int xlCylinderColClustered = 110;
                public const int xlCylinderColStacked = 111;
                public const int xlCylinderColStacked100 = 112;
                public const int xlCylinderBarClustered = 113;
                public const int xlCylinderBarStacked = 114;
                public const int xlCylinderBarStacked100 = 115;
                public const int xlCylinderCol = 116;

                public const int xlConeColClustered = 120;
                public const int xlConeColStacked = 121;
                public const int xlConeColStacked100 = 122;
                public const int xlConeBarClustered = 123;
                public const int xlConeBarStacked = 124;
                public const int xlConeBarStacked100 = 125;
                public const int xlConeCol = 126;

                public const int xlPyramidColClustered = 130;
                public const int xlPyramidColStacked = 131;
                public const int xlPyramidColStacked100 = 132;
                public const int xlPyramidBarClustered = 133;
                public const int xlPyramidBarStacked = 134;
                public const int xlPyramidBarStacked100 = 135;
                public const int xlPyramidCol = 136;
            }

            /// <summary>
            /// Tick label positions; isLabelNextToAxis returns true only for the Low position.
            /// </summary>
            public static class xlTickLabelPosition
            {
                public const int xlTickLabelPositionNone = 0;
                public const int xlTickLabelPositionNextToAxis = 1;
                public const int xlTickLabelPositionHigh = 2;
                public const int xlTickLabelPositionLow = 3;
            }

            /// <summary>
            /// Tick mark kinds translated one to one by getTickMarkStyle into the web control's
            /// TickMarkStyle.
            /// </summary>
            public static class xlTickMark
            {
                public const int xlTickMarkNone = 0;
                public const int xlTickMarkInside = 1;
                public const int xlTickMarkOutside = 2;
                public const int xlTickMarkCross = 3;
            }

            /// <summary>
            /// Legend placements read from the workbook legend; getDocking and
            /// getAlignmentByPlacement translate them, and CustomDocked is the only placement that
            /// docks the legend outside the chart area.
            /// </summary>
            public static class xlLegendPosition
            {
                public const int xlLegendPositionBottom = 0;
                public const int xlLegendPositionCorner = 1;
                public const int xlLegendPositionTop = 2;
                public const int xlLegendPositionRight = 3;
                public const int xlLegendPositionLeft = 4;
                public const int xlLegendPositionCustomDocked = 7;
            }

            /// <summary>
            /// Split types read for pie-of-pie and bar-of-pie charts, mapped to the CollectedType
            /// strings "position", "value" and "percentage" of the pie helper.
            /// </summary>
            public static class xlSplitType
            {
                public const int xlSplitByPosition = 0;
                public const int xlSplitByValue = 1;
                public const int xlSplitByPercentValue = 2;
            }
        }
        #endregion

        /// <summary>
        /// This function will load an Excel document.
        /// </summary>
        /// <param name="pathToFile">The Excel document.</param>
        /// <param name="SheetNumber">The index of the worksheet which contains the chart.</param>
        /// <returns>The current Excel document and the chart from the Excel document.</returns>
        public ExcelDocument getExcelDocument(string pathToFile, int SheetNumber)
        {
            // Two instances are created; easy_IsExcel on the first one decides which loader runs,
            // and the instance that actually loaded data is the one returned.
            ExcelDocument xlsBook = new ExcelDocument();
            ExcelDocument xlsxBook = new ExcelDocument();

            // Reset before the check so the flag reflects only the file being loaded now.
            isXLSXFile = false;
            //test if the document is an XLS or XLSX one. Apropriate functions will be called in each case: easy_IsExcel, easy_LoadXLSFile, easy_LoadXLSXFile
            if (xlsBook.easy_IsExcel(pathToFile))
            {
                // easy_IsExcel returned true, so the file is read with the XLS loader into the
                // first instance.
                xlsBook.easy_LoadXLSFile(pathToFile);
            }
            else
            {
                // Any file not recognised as XLS is handed to the XLSX loader, which fills the
                // second instance.
                isXLSXFile = true;
                xlsxBook.easy_LoadXLSXFile(pathToFile);
            }
            // Swaps the reference so the caller always receives the instance holding the loaded
            // workbook.
            if (isXLSXFile)
                xlsBook = xlsxBook;

            return xlsBook;
        }

        /// <summary>
        /// Function to convert the chart type from an EasyXLS one to a System.Web.UI.DataVisualization.Charting one.
        /// </summary>
        /// <param name="ExcelChartType">Chart type in EasyXLS.</param>
        /// <returns>Chart type in System.Web.UI.DataVisualization.Charting.</returns>
        public SeriesChartType getChartType(int ExcelChartType)
        {
            // Point is only a starting value; every branch of the switch assigns a type, and any
            // code not listed ends up as Area.
            SeriesChartType objSeriesChartType = SeriesChartType.Point;

            // Several families collapse onto one web type: 3D, cylinder, cone and pyramid variants
            // become their flat Column or Bar forms. Example: xlConeBarStacked100 (125) gives
            // StackedBar100, and xl3DColumn (6) gives Column.
            switch (ExcelChartType)
            {
                case InteropObjects.xlChartType.xlArea: objSeriesChartType = SeriesChartType.Area; break;
                case InteropObjects.xlChartType.xlBubble: objSeriesChartType = SeriesChartType.Bubble; break;
                case InteropObjects.xlChartType.xlBubble3DEffect: objSeriesChartType = SeriesChartType.Bubble; break;
                case InteropObjects.xlChartType.xlColumnClustered: objSeriesChartType = SeriesChartType.Column; break;
                case InteropObjects.xlChartType.xlDoughnut: objSeriesChartType = SeriesChartType.Doughnut; break;
                case InteropObjects.xlChartType.xlDoughnutExploded: objSeriesChartType = SeriesChartType.Doughnut; break;
                case InteropObjects.xlChartType.xlPie: objSeriesChartType = SeriesChartType.Pie; break;
                case InteropObjects.xlChartType.xlPyramidColClustered: objSeriesChartType = SeriesChartType.Column; break;
                case InteropObjects.xlChartType.xlRadar: objSeriesChartType = SeriesChartType.Radar; break;
                case InteropObjects.xlChartType.xlRadarMarkers: objSeriesChartType = SeriesChartType.Radar; break;
                case InteropObjects.xlChartType.xlRadarFilled: objSeriesChartType = SeriesChartType.Radar; break;
                case InteropObjects.xlChartType.xlAreaStacked: objSeriesChartType = SeriesChartType.StackedArea; break;
                case InteropObjects.xlChartType.xlAreaStacked100: objSeriesChartType = SeriesChartType.StackedArea100; break;
                case InteropObjects.xlChartType.xlConeBarClustered: objSeriesChartType = SeriesChartType.Bar; break;
                case InteropObjects.xlChartType.xlConeBarStacked: objSeriesChartType = SeriesChartType.StackedBar; break;
                case InteropObjects.xlChartType.xlConeBarStacked100: objSeriesChartType = SeriesChartType.StackedBar100; break;
                case InteropObjects.xlChartType.xlColumnStacked: objSeriesChartType = SeriesChartType.StackedColumn; break;
                case InteropObjects.xlChartType.xlColumnStacked100: objSeriesChartType = SeriesChartType.StackedColumn100; break;
                case InteropObjects.xlChartType.xlPieExploded: objSeriesChartType = SeriesChartType.Pie; break;
                case InteropObjects.xlChartType.xlCylinderColClustered: objSeriesChartType = SeriesChartType.Column; break;
                case InteropObjects.xlChartType.xl3DLine: objSeriesChartType = SeriesChartType.Line; break;
                case InteropObjects.xlChartType.xl3DColumnClustered: objSeriesChartType = SeriesChartType.Column; break;
                case InteropObjects.xlChartType.xlConeColClustered: objSeriesChartType = SeriesChartType.Column; break;
                case InteropObjects.xlChartType.xlLine: objSeriesChartType = SeriesChartType.Line; break;
                // Stacked line codes are drawn as stacked areas; getChartFromSheet later gives
                // these series a transparent body color.
                case InteropObjects.xlChartType.xlLineStacked: objSeriesChartType = SeriesChartType.StackedArea; break;
                case InteropObjects.xlChartType.xlXYScatter: objSeriesChartType = SeriesChartType.Point; break;
                case InteropObjects.xlChartType.xlLineStacked100: objSeriesChartType = SeriesChartType.StackedArea100; break;
                case InteropObjects.xlChartType.xlLineMarkers: objSeriesChartType = SeriesChartType.Line; break;
                case InteropObjects.xlChartType.xlLineMarkersStacked: objSeriesChartType = SeriesChartType.StackedArea; break;
                case InteropObjects.xlChartType.xlLineMarkersStacked100: objSeriesChartType = SeriesChartType.StackedArea100; break;
                // Scatter-with-lines codes become Spline, while the smooth scatter codes become
                // Line; plain xlXYScatter stays Point.
                case InteropObjects.xlChartType.xlXYScatterLines: objSeriesChartType = SeriesChartType.Spline; break;
                case InteropObjects.xlChartType.xlXYScatterLinesNoMarkers: objSeriesChartType = SeriesChartType.Spline; break;
                case InteropObjects.xlChartType.xlXYScatterSmooth: objSeriesChartType = SeriesChartType.Line; break;
                case InteropObjects.xlChartType.xlXYScatterSmoothNoMarkers: objSeriesChartType = SeriesChartType.Line; break;
                case InteropObjects.xlChartType.xlBarClustered: objSeriesChartType = SeriesChartType.Bar; break;
                case InteropObjects.xlChartType.xlBarStacked: objSeriesChartType = SeriesChartType.StackedBar; break;
                case InteropObjects.xlChartType.xlBarStacked100: objSeriesChartType = SeriesChartType.StackedBar100; break;
                case InteropObjects.xlChartType.xl3DBarClustered: objSeriesChartType = SeriesChartType.Bar; break;
                case InteropObjects.xlChartType.xl3DBarStacked: objSeriesChartType = SeriesChartType.StackedBar; break;
                case InteropObjects.xlChartType.xl3DBarStacked100: objSeriesChartType = SeriesChartType.StackedBar100; break;
                case InteropObjects.xlChartType.xlCylinderBarClustered: objSeriesChartType = SeriesChartType.Bar; break;
                case InteropObjects.xlChartType.xlCylinderBarStacked: objSeriesChartType = SeriesChartType.StackedBar; break;
                case InteropObjects.xlChartType.xlCylinderBarStacked100: objSeriesChartType = SeriesChartType.StackedBar100; break;
                case InteropObjects.xlChartType.xlCylinderCol: objSeriesChartType = SeriesChartType.Column; break;
                case InteropObjects.xlChartType.xlBarOfPie: objSeriesChartType = SeriesChartType.Pie; break;
                case InteropObjects.xlChartType.xlPieOfPie: objSeriesChartType = SeriesChartType.Pie; break;
                case InteropObjects.xlChartType.xl3DPie: objSeriesChartType = SeriesChartType.Pie; break;
                case InteropObjects.xlChartType.xl3DPieExploded: objSeriesChartType = SeriesChartType.Pie; break;
                case InteropObjects.xlChartType.xlPyramidBarClustered: objSeriesChartType = SeriesChartType.Bar; break;
                case InteropObjects.xlChartType.xlPyramidBarStacked: objSeriesChartType = SeriesChartType.StackedBar; break;
                case InteropObjects.xlChartType.xlPyramidBarStacked100: objSeriesChartType = SeriesChartType.StackedBar100; break;
                case InteropObjects.xlChartType.xl3DColumnStacked: objSeriesChartType = SeriesChartType.StackedColumn; break;
                case InteropObjects.xlChartType.xl3DColumnStacked100: objSeriesChartType = SeriesChartType.StackedColumn100; break;
                case InteropObjects.xlChartType.xl3DColumn: objSeriesChartType = SeriesChartType.Column; break;
                case InteropObjects.xlChartType.xlCylinderColStacked: objSeriesChartType = SeriesChartType.StackedColumn; break;
                case InteropObjects.xlChartType.xlCylinderColStacked100: objSeriesChartType = SeriesChartType.StackedColumn100; break;
                case InteropObjects.xlChartType.xlConeColStacked: objSeriesChartType = SeriesChartType.StackedColumn; break;
                case InteropObjects.xlChartType.xlConeColStacked100: objSeriesChartType = SeriesChartType.StackedColumn100; break;
                case InteropObjects.xlChartType.xlConeCol: objSeriesChartType = SeriesChartType.Column; break;
                case InteropObjects.xlChartType.xlPyramidColStacked: objSeriesChartType = SeriesChartType.StackedColumn; break;
                case InteropObjects.xlChartType.xlPyramidColStacked100: objSeriesChartType = SeriesChartType.StackedColumn100; break;
                case InteropObjects.xlChartType.xlPyramidCol: objSeriesChartType = SeriesChartType.Column; break;
                case InteropObjects.xlChartType.xlStockHLC: objSeriesChartType = SeriesChartType.Stock; break;
                case InteropObjects.xlChartType.xlStockOHLC: objSeriesChartType = SeriesChartType.Stock; break;
                case InteropObjects.xlChartType.xlStockVHLC: objSeriesChartType = SeriesChartType.Stock; break;
                case InteropObjects.xlChartType.xlStockVOHLC: objSeriesChartType = SeriesChartType.Stock; break;
                case InteropObjects.xlChartType.xl3DArea: objSeriesChartType = SeriesChartType.Area; break;
                case InteropObjects.xlChartType.xl3DAreaStacked: objSeriesChartType = SeriesChartType.StackedArea; break;
                case InteropObjects.xlChartType.xl3DAreaStacked100: objSeriesChartType = SeriesChartType.StackedArea100; break;
                // The wireframe and plain surface codes become Point here, but getChartFromSheet
                // replaces every series of those two types with Line bands afterwards; the
                // top-view codes keep SplineArea.
                case InteropObjects.xlChartType.xlSurface: objSeriesChartType = SeriesChartType.Point; break;
                case InteropObjects.xlChartType.xlSurfaceWireframe: objSeriesChartType = SeriesChartType.Point; break;
                case InteropObjects.xlChartType.xlSurfaceTopView: objSeriesChartType = SeriesChartType.SplineArea; break;
                case InteropObjects.xlChartType.xlSurfaceTopViewWireframe: objSeriesChartType = SeriesChartType.SplineArea; break;
                // Reached by any code outside the table, for example a negative value or a gap
                // code such as 7.
                default: objSeriesChartType = SeriesChartType.Area; break;
            }
            return objSeriesChartType;
        }

        /// <summary>
        /// Function to convert the gradient style from an EasyXLS one to a System.Web.UI.DataVisualization.Charting one.
        /// </summary>
        /// <param name="gradientStyle">Gradient style in EasyXLS.</param>
        /// <returns>Gradient style in System.Web.UI.DataVisualization.Charting</returns>
        public GradientStyle getGradientStyle(int gradientStyle)
        {
            // None is kept for any value the switch does not list.
            GradientStyle objGradientStyle = GradientStyle.None;

            // The input is matched as a raw number and several values share a style: 90 and 270
            // both give TopBottom, 0, 45 and 135 give LeftRight, and 1, 4 and 315 give
            // DiagonalLeft.
            switch (gradientStyle)
            {
                case 2: objGradientStyle = GradientStyle.Center; break;
                case 3: objGradientStyle = GradientStyle.DiagonalRight; break;
                case 4: objGradientStyle = GradientStyle.DiagonalLeft; break;
                case 1: objGradientStyle = GradientStyle.DiagonalLeft; break;
                case 135: objGradientStyle = GradientStyle.LeftRight; break;
                case 225: objGradientStyle = GradientStyle.DiagonalRight; break;
                case 315: objGradientStyle = GradientStyle.DiagonalLeft; break;
                case 45: objGradientStyle = GradientStyle.LeftRight; break;
                case 90: objGradientStyle = GradientStyle.TopBottom; break;
                case 180: objGradientStyle = GradientStyle.DiagonalRight; break;
                case 0: objGradientStyle = GradientStyle.LeftRight; break;
                case 270: objGradientStyle = GradientStyle.TopBottom; break;
                default: objGradientStyle = GradientStyle.None; break;
            }

            return objGradientStyle;
        }


        /////////////////////////////// DRAWING OBJECT FORMATTING FUNCTIONS //////////////////////////////////////////////
        #region Format the drawing objects.
        /// <summary>
        /// Function to get the font name for a drawing object.
        /// </summary>
        /// <param name="objFontFormat">Font format of the drawing object.</param>
        /// <param name="excelTheme">The current used theme.</param>
        /// <returns>The object's font name.</returns>
        private string getObjectFontName(EasyXLS.Drawings.Formatting.FontFormat objFontFormat, ExcelTheme excelTheme)
        {
            string objFontName = "";

            // The font format can hold the placeholders BODY or HEADINGS instead of a face name;
            // these are resolved through the theme's font scheme, and any other string, including
            // an empty one, is returned unchanged. The theme is only touched for the two
            // placeholders.
            objFontName = objFontFormat.getFont();
            if (objFontName == "BODY")
            {
                objFontName = excelTheme.getFontScheme().getBodyFont();
            }
            else if (objFontName == "HEADINGS")
            {
                objFontName = excelTheme.getFontScheme().getHeadingFont();
            }

            return objFontName;
        }


        /// <summary>
        /// Function to get the foreground color for a drawing object.
        /// </summary>
        /// <param name="objFontFormat">Font format of the drawing object.</param>
        /// <param name="excelTheme">The current used theme.</param>
        /// <returns>The object's foreground color.</returns>
        private Color getObjectForegroundColor(EasyXLS.Drawings.Formatting.FontFormat objFontFormat, ExcelTheme excelTheme)
        {
            Color objForegroundColor = Color.Black;
            // A theme color takes priority over the direct foreground color; the direct color is
            // read only when no theme color is stored.
            EasyXLS.Themes.ThemeColor objThemeColor = objFontFormat.getForegroundThemeColor();

            if (objThemeColor == null)
            {
                objForegroundColor = objFontFormat.getForeground();
                // An unset direct color comes back as Color.Empty and is replaced by black, so
                // callers always get a usable text color.
                if (objForegroundColor.IsEmpty)
                    objForegroundColor = Color.Black;
            }
            else
            {
                objForegroundColor = objThemeColor.getColorForTheme(excelTheme);
            }

            return objForegroundColor;
        }

        /// <summary>
        /// Function to get the line color for a drawing object.
        /// </summary>
        /// <param name="objLineColorFormat">Linear color format of the drawing object.</param>
        /// <param name="excelTheme">The current used theme.</param>
        /// <returns>The object's line color.</returns>
        private Color getObjectLineColor(EasyXLS.Drawings.Formatting.LineColorFormat objLineColorFormat, ExcelTheme excelTheme, int seriesId)
        {
            // Starts as black; this value survives only when the line is neither solid nor
            // automatic, so a no-line format yields black.
            Color objLineColor = Color.Black;
            EasyXLS.Themes.ThemeColor objThemeColor = new EasyXLS.Themes.ThemeColor();

            // Solid lines take the theme color when one is stored, otherwise the direct color,
            // with LightGray for an unset direct color.
            if (objLineColorFormat.IsSolidLine())
            {
                objThemeColor = objLineColorFormat.getLineThemeColor();
                if (objThemeColor == null)
                {
                    objLineColor = objLineColorFormat.getLineColor();
                    if (objLineColor.IsEmpty)
                        objLineColor = Color.LightGray;
                }
                else
                {
                    objLineColor = objThemeColor.getColorForTheme(excelTheme);
                }
            }

            // The automatic check runs after the solid branch, so when a format reports both, the
            // palette color computed here replaces the solid color.
            if (objLineColorFormat.IsAutomatic() == true)
            {
                if (excelTheme != null)
                {
                    // Axes, gridlines, borders and legends pass -1 and keep the color chosen so
                    // far; series pass their index and receive a palette color.
                    if (seriesId >= 0)
                    {
                        double tint = 0.00;
                        int contor = seriesId;
                        // The index cycles through six theme color slots (4 to 9) and each full
                        // cycle adds 0.2 tint: seriesId 7 gives tint 0.2 and contor 1, so
                        // ThemeColor(5, 0.2); seriesId 2 gives ThemeColor(6, 0.0).
                        tint += ((seriesId / 6) * 0.2);
                        // Below 6 the index is used as is; the subtraction below gives the same
                        // result as seriesId % 6.
                        if (seriesId >= 6)
                        {
                            contor = (seriesId - 6 * (seriesId / 6));
                        }
                        objThemeColor = new EasyXLS.Themes.ThemeColor(4 + contor, tint);
                        objLineColor = objThemeColor.getColorForTheme(excelTheme);
                    }
                }
            }

            return objLineColor;
        }


        /// <summary>
        /// Function to get the background color for a drawing object.
        /// </summary>
        /// <param name="objBackColorFormat">Background color format of the drawing object.</param>
        /// <param name="excelTheme">The current used theme.</param>
        /// <returns>The object's background color.</returns>
        private Color getObjectBackColor(EasyXLS.Drawings.Formatting.FillFormat objBackColorFormat, ExcelTheme excelTheme, int seriesId)
        {
            // Follows the same rules as getObjectLineColor but for fills: white is the result for
            // a fill that is neither solid nor automatic, and for a solid fill whose direct color
            // is unset.
            Color objBackgroundColor = Color.White;
            EasyXLS.Themes.ThemeColor objThemeColor = new EasyXLS.Themes.ThemeColor();

            // Solid fills prefer the theme color and otherwise use the direct background color.
            if (objBackColorFormat.IsSolidFill())
            {
                objThemeColor = objBackColorFormat.getBackgroundThemeColor();
                if (objThemeColor == null)
                {
                    objBackgroundColor = objBackColorFormat.getBackground();
                    if (objBackgroundColor.IsEmpty)
                        objBackgroundColor = Color.White;
                }
                else
                {
                    objBackgroundColor = objThemeColor.getColorForTheme(excelTheme);
                }
            }


            // Automatic fills take the same six-slot palette as lines, so a series' fill and line
            // match when both are automatic: seriesId 0 gives ThemeColor(4, 0.0), seriesId 6 gives
            // ThemeColor(4, 0.2).
            if (objBackColorFormat.IsAutomatic() == true)
            {
                if (excelTheme != null)
                {
                    if (seriesId >= 0)
                    {
                        double tint = 0.00;
                        int contor = seriesId;
                        tint += ((seriesId / 6) * 0.2);
                        if (seriesId >= 6)
                        {
                            contor = (seriesId - 6 * (seriesId / 6));
                        }
                        objThemeColor = new EasyXLS.Themes.ThemeColor(4 + contor, tint);
                        objBackgroundColor = objThemeColor.getColorForTheme(excelTheme);
                    }
                }
            }

            return objBackgroundColor;
        }

        /// <summary>
        /// Function to get the line width for a drawing object.
        /// </summary>
        /// <param name="objLineColorFormat">Linear color format of the drawing object.</param>
        /// <param name="objLineStyleFormat">Linear style format of the drawing object</param>
        /// <param name="obj">Chart object (for which we want to modify the width).</param>
        /// <returns>The object's width.</returns>
        private double getObjectWidth(EasyXLS.Drawings.Formatting.LineColorFormat objLineColorFormat, EasyXLS.Drawings.Formatting.LineStyleFormat objLineStyleFormat, string obj)
        {
            // The stored width is returned unchanged unless the default rules below apply.
            double objWidth = objLineStyleFormat.getWidth();
            bool isAutomatic = objLineColorFormat.IsAutomatic();
            bool isNoLine = objLineColorFormat.IsNoLine();

            // A default replaces a zero width only when the compound type is "none" and the line
            // is either automatic or not a no-line format. Example: a series line with width 0 and
            // automatic color gets 2.25 for "series", which callers round up to 3 pixels.
            if ((isAutomatic != false || isNoLine != true) && objWidth == 0.0 && objLineStyleFormat.getCompoundType().Equals("none"))
            {
                // The obj key selects the default; any unknown key gets 0.75, and "legend" yields
                // 0, so a legend without a stored width ends up with no border.
                switch (obj)
                {
                    case "axis": objWidth = 0.75; break;
                    case "tickMarks": objWidth = 0.75; break;
                    case "gridLines": objWidth = 0.75; break;
                    case "series": objWidth = 2.25; break;
                    case "border": objWidth = 1.0; break;
                    case "legend": objWidth = 0.0; break;
                    case "markers": objWidth = 0.75; break;
                    default: objWidth = 0.75; break;
                }
            }

            return objWidth;
        }

        /// <summary>
        /// Function to get the name for a drawing object.
        /// </summary>
        /// <param name="seriesName">The series name (as saved in the Excel document).</param>
        /// <param name="excelDoc">The Excel document.</param>
        /// <param name="formula">An EasyXLS Formula object.</param>
        /// <param name="xlsTable">Excel table.</param>
        /// <param name="seriesId">The Series ID.</param>
        /// <returns>The object's name.</returns>
        private string GetSeriesName(string seriesName, ExcelDocument excelDoc, Formula formula, ExcelTable xlsTable, int seriesId)
        {
            // Names without '!' are plain text and are returned unchanged; only sheet references
            // are resolved to a cell value.
            string ret = seriesName;
            if ((seriesName != "") && (seriesName.Contains("!")))
            {
                string sheetNameForSeriesName = "";
                // The sheet name is the text between the first '=' and the first '!', with quotes
                // removed, so ='My Sheet'!$B$1 gives My Sheet. Without '=' IndexOf returns -1 and
                // the name starts at index 0.
                int indexFirstSeriesName = seriesName.IndexOf("=") + 1;
                int indexSecondSeriesName = seriesName.IndexOf("!");
                sheetNameForSeriesName = seriesName.Substring(indexFirstSeriesName, indexSecondSeriesName - indexFirstSeriesName);
                if (sheetNameForSeriesName.Contains("'"))
                    sheetNameForSeriesName = sheetNameForSeriesName.Replace("'", "");
                // The xlsTable parameter is replaced by the referenced sheet's table; the
                // reassignment stays local, so the caller's variable is not changed.
                ExcelWorksheet xlsWorksheet = (ExcelWorksheet)excelDoc.easy_getSheet(sheetNameForSeriesName);
                xlsTable = xlsWorksheet.easy_getExcelTable();

                // The leading '=' is removed before the formula parser sees the reference.
                if (seriesName.StartsWith("="))
                    seriesName = seriesName.Remove(0, 1);
                // A range cannot name a single cell, so the series gets the generated name "No
                // Name " followed by its index, for example "No Name 2".
                if (seriesName.Contains(":"))
                {
                    ret = "No Name " + seriesId;
                }
                else
                {
                    // get3DCellElements splits the reference; elements 1 and 2 are parsed as
                    // column and row, and easy_getCellAt takes them in row, column order.
                    object[] seriesNameFormula = formula.get3DCellElements(seriesName);
                    int col = int.Parse(seriesNameFormula[1].ToString());
                    int row = int.Parse(seriesNameFormula[2].ToString());
                    ret = xlsTable.easy_getCellAt(row, col).getValue();
                }
            }

            return ret;
        }
        #endregion

        #region Format the values
        /// <summary>
        /// Function to convert the marker style from an EasyXLS one to a System.Web.UI.DataVisualization.Charting one.
        /// </summary>
        /// <param name="markerStyle">Marker style in EasyXLS.</param>
        /// <returns>Marker style in System.Web.UI.DataVisualization.Charting.</returns>
        public MarkerStyle getSeriesMarker(int markerStyle)
        {
            // Codes 0 to 9 map directly; 4 and 5 both give Star6, and any other code gives None.
            MarkerStyle finalMarkerStyle = MarkerStyle.None;

            switch (markerStyle)
            {
                case 0: finalMarkerStyle = MarkerStyle.None; break;
                case 1: finalMarkerStyle = MarkerStyle.Square; break;
                case 2: finalMarkerStyle = MarkerStyle.Diamond; break;
                case 3: finalMarkerStyle = MarkerStyle.Triangle; break;
                case 4: finalMarkerStyle = MarkerStyle.Star6; break;
                case 5: finalMarkerStyle = MarkerStyle.Star6; break;
                case 6: finalMarkerStyle = MarkerStyle.Star10; break;
                case 7: finalMarkerStyle = MarkerStyle.Star4; break;
                case 8: finalMarkerStyle = MarkerStyle.Circle; break;
                case 9: finalMarkerStyle = MarkerStyle.Cross; break;
                default: finalMarkerStyle = MarkerStyle.None; break;
            }

            return finalMarkerStyle;
        }

        /// <summary>
        /// Function to convert the gap value (in Excel) to one applicable in System.Web.UI.DataVisualization.Charting.
        /// </summary>
        /// <param name="excelGapValue">Gap value in Excel (between 0 and 500).</param>
        /// <returns>Gap value in System.Web.UI.DataVisualization.Charting (between 0 and 1).</returns>
        public double getPointWidthByGap(int excelGapValue)
        {
            // Maps the workbook gap to the PointWidth custom property: the larger the gap, the
            // narrower each bar.
            double pointWidthByGap = 0.0;

            // Bands run from the widest gap to the narrowest: 150 gives 0.6, 210 (used whenever 3D
            // is enabled) gives 0.5, and 0 gives the full width 1.0.
            if (excelGapValue >= 430 && excelGapValue <= 500) { return 0.1; }
            if (excelGapValue >= 360 && excelGapValue < 430) { return 0.2; }
            if (excelGapValue >= 290 && excelGapValue < 360) { return 0.3; }
            if (excelGapValue >= 250 && excelGapValue < 290) { return 0.4; }
            if (excelGapValue >= 200 && excelGapValue < 250) { return 0.5; }
            if (excelGapValue >= 150 && excelGapValue < 200) { return 0.6; }
            if (excelGapValue >= 80 && excelGapValue < 150) { return 0.7; }
            if (excelGapValue >= 10 && excelGapValue < 80) { return 0.8; }
            if (excelGapValue > 0 && excelGapValue < 10) { return 0.9; }
            if (excelGapValue == 0) return 1.0;

            // Gaps above 500 or below 0 produce 0.0, which callers pass on as the string "0".
            return pointWidthByGap; // not applicable values: greater than 500 or less than 0
        }

        /// <summary>
        /// Function to get the data label style conform to System.Web.UI.DataVisualization.Charting;
        /// </summary>
        /// <param name="dataLabelStyle">Data labels applied by Excel.</param>
        /// <returns>Data labels in System.Web.UI.DataVisualization.Charting</returns>
        public string getDataLabelStyle(ExcelDataLabels dataLabelStyle)
        {
            // Builds a label format from keywords the web control replaces per point; the checks
            // run in priority order, so exactly one style is chosen even when several options are
            // on.
            string stringLabelStyle = "";

            // Category with percentage is the only combination kept; category together with value
            // yields only #VALY because ShowValue is checked next.
            if (dataLabelStyle.ShowCategoryName() && dataLabelStyle.ShowPercentage())
            {
                stringLabelStyle = "#VALX, #PERCENT{P2}";
            }
            else if (dataLabelStyle.ShowValue())
            {
                // #VALY, #PERCENT{P2} and #VALX are charting label keywords for the Y value, the
                // share of the total with two decimals, and the X value.
                stringLabelStyle = "#VALY";
            }
            else if (dataLabelStyle.ShowPercentage())
            {
                stringLabelStyle = "#PERCENT{P2}";
            }
            else if (dataLabelStyle.ShowCategoryName())
            {
                stringLabelStyle = "#VALX";
            }
            else if (dataLabelStyle.ShowBubbleSize())
            {
                stringLabelStyle = "SERIES_DATA_LABELS_SHOW_BUBBLE_SIZE";
            }
            else // do not show the data labels
            {
                stringLabelStyle = "";
            }

            return stringLabelStyle;
        }

        /// <summary>
        /// Function to get the chart line style conform to System.Web.UI.DataVisualization.Charting;
        /// </summary>
        /// <param name="chartLineStyle">Chart line style which first must be adjusted.</param>
        /// <returns>Chart line style</returns>
        public ChartDashStyle getChartLineStyle(string chartLineStyle)
        {
            // NotSet is never returned, because the default branch assigns Solid.
            ChartDashStyle objChartDashStyle = ChartDashStyle.NotSet;

            // Dash names come from the line style format; sysDot becomes DashDot, sysDash becomes
            // Dash, and unknown or empty names draw Solid.
            switch (chartLineStyle)
            {
                case "dash": objChartDashStyle = ChartDashStyle.Dash; break;
                case "dashDot": objChartDashStyle = ChartDashStyle.DashDot; break;
                case "sysDot": objChartDashStyle = ChartDashStyle.DashDot; break;
                case "sysDash": objChartDashStyle = ChartDashStyle.Dash; break;
                case "lgDashDotDot": objChartDashStyle = ChartDashStyle.DashDotDot; break;
                case "solid": objChartDashStyle = ChartDashStyle.Solid; break;
                default: objChartDashStyle = ChartDashStyle.Solid; break;
            }

            return objChartDashStyle;
        }

        /// <summary>
        /// Function to get the font style conform to System.Drawing
        /// </summary>
        /// <param name="fontFormat">The font format which is applied to the chart.</param>
        /// <returns>The font style conform to System.Drawing</returns>
        public FontStyle getFontStyle(EasyXLS.Drawings.Formatting.FontFormat fontFormat)
        {
            // Flags are OR-ed onto Regular, whose value is zero, so bold plus italic gives Bold |
            // Italic.
            FontStyle objFontStyle = FontStyle.Regular;

            if (fontFormat.IsBold()) objFontStyle |= FontStyle.Bold;
            if (fontFormat.IsItalic()) objFontStyle |= FontStyle.Italic;
            if (fontFormat.IsStrikethrough()) objFontStyle |= FontStyle.Strikeout;
            // Any underline style other than the exact string "none" counts as underlined.
            if (fontFormat.getUnderlineStyle() != "none") objFontStyle |= FontStyle.Underline;

            return objFontStyle;
        }
        #endregion

        /// <summary>
        /// This function returns, based on the parameter, a Boolean indicating the if the label is next to the axis or not.
        /// </summary>
        /// <param name="tickMarkLabel">The position of the labels relative to the tick marks.</param>
        /// <returns>Returns a Boolean indicating the if the label is next to the axis or not.</returns>
        public bool isLabelNextToAxis(int tickMarkLabel)
        {
            // Only the Low position returns true; every other code, and any unknown code, returns
            // false. The result feeds Axis.IsMarksNextToAxis in both axis builders.
            bool label = false;

            switch (tickMarkLabel)
            {
                case InteropObjects.xlTickLabelPosition.xlTickLabelPositionHigh: label = false; break;
                case InteropObjects.xlTickLabelPosition.xlTickLabelPositionLow: label = true; break;
                case InteropObjects.xlTickLabelPosition.xlTickLabelPositionNextToAxis: label = false; break;
                case InteropObjects.xlTickLabelPosition.xlTickLabelPositionNone: label = false; break;
            }

            return label;
        }

        /// <summary>
        /// This function returns, based on the parameter, a TickMarkStyle indicating the tick marks type.
        /// </summary>
        /// <param name="tickMarkType">The tick mark type.</param>
        /// <returns>Returns the tick mark type</returns>
        public System.Web.UI.DataVisualization.Charting.TickMarkStyle getTickMarkStyle(int tickMarkType)
        {
            // None is also the result for unknown codes through the default branch.
            System.Web.UI.DataVisualization.Charting.TickMarkStyle tickMarkStyle = System.Web.UI.DataVisualization.Charting.TickMarkStyle.None;

            switch (tickMarkType)
            {
                // The cross style becomes AcrossAxis; inside and outside map to InsideArea and
                // OutsideArea.
                case InteropObjects.xlTickMark.xlTickMarkCross: tickMarkStyle = System.Web.UI.DataVisualization.Charting.TickMarkStyle.AcrossAxis; break;
                case InteropObjects.xlTickMark.xlTickMarkInside: tickMarkStyle = System.Web.UI.DataVisualization.Charting.TickMarkStyle.InsideArea; break;
                case InteropObjects.xlTickMark.xlTickMarkNone: tickMarkStyle = System.Web.UI.DataVisualization.Charting.TickMarkStyle.None; break;
                case InteropObjects.xlTickMark.xlTickMarkOutside: tickMarkStyle = System.Web.UI.DataVisualization.Charting.TickMarkStyle.OutsideArea; break;
                default: tickMarkStyle = System.Web.UI.DataVisualization.Charting.TickMarkStyle.None; break;
            }

            return tickMarkStyle;
        }


        /// <summary>
        /// This function returns, based on the parameter, a ContentAlignment indicating the type of alignment.
        /// </summary>
        /// <param name="xlsAlignment">The alignment format.</param>
        /// <returns>Returns the alignment within the chart</returns>
        public ContentAlignment getAlignment(EasyXLS.Drawings.Formatting.AlignmentFormat xlsAlignment)
        {
            // Works in two passes: the vertical value picks a right-aligned default first, then a
            // known horizontal value replaces it while reading the vertical value again. Example:
            // vertical "bottom" with horizontal "left" gives BottomLeft; vertical "bottom" with an
            // unknown horizontal value stays BottomRight.
            string horizontalAlignment = xlsAlignment.getHorizontalAlignment();
            string verticalAlignment = xlsAlignment.getVerticalAlignment();
            // default(ContentAlignment) is zero, which is not one of the named members, and it is
            // returned when neither string matches.
            ContentAlignment contentAlignment = default(ContentAlignment);

            switch (verticalAlignment)
            {
                case "top": contentAlignment = ContentAlignment.TopRight; break;
                case "middle": contentAlignment = ContentAlignment.MiddleRight; break;
                case "bottom": contentAlignment = ContentAlignment.BottomRight; break;

                case "topcenter": contentAlignment = ContentAlignment.TopCenter; break;
                case "middlecenter": contentAlignment = ContentAlignment.MiddleCenter; break;
                case "bottomcenter": contentAlignment = ContentAlignment.BottomCenter; break;
            }

            switch (horizontalAlignment)
            {
                // The nested choice falls back to the top row for any vertical value other than
                // "bottom" or "middle", including "topcenter".
                case "left": contentAlignment = verticalAlignment == "bottom" ? ContentAlignment.BottomLeft : verticalAlignment == "middle" ? ContentAlignment.MiddleLeft : ContentAlignment.TopLeft; break;
                case "center": contentAlignment = verticalAlignment == "bottom" ? ContentAlignment.BottomCenter : verticalAlignment == "middle" ? ContentAlignment.MiddleCenter : ContentAlignment.TopCenter; break;
                case "right": contentAlignment = verticalAlignment == "bottom" ? ContentAlignment.BottomRight : verticalAlignment == "middle" ? ContentAlignment.MiddleRight : ContentAlignment.TopRight; break;

                case "leftmiddle": contentAlignment = ContentAlignment.MiddleLeft; break;
                case "centermiddle": contentAlignment = ContentAlignment.MiddleCenter; break;
                case "rightmiddle": contentAlignment = ContentAlignment.MiddleRight; break;
            }

            return contentAlignment;
        }

        /// <summary>
        /// This function returns, based on the parameter, a Docking indicating the type of docking.
        /// </summary>
        /// <param name="dockType">The docking type.</param>
        /// <returns>Returns the docked position.</returns>
        public System.Web.UI.DataVisualization.Charting.Docking getDocking(int dockType)
        {
            // Top is only a starting value; corner, custom-docked and unknown placements all dock
            // on the right.
            System.Web.UI.DataVisualization.Charting.Docking dockStyle = System.Web.UI.DataVisualization.Charting.Docking.Top;

            switch (dockType)
            {
                case InteropObjects.xlLegendPosition.xlLegendPositionBottom: dockStyle = System.Web.UI.DataVisualization.Charting.Docking.Bottom; break;
                case InteropObjects.xlLegendPosition.xlLegendPositionLeft: dockStyle = System.Web.UI.DataVisualization.Charting.Docking.Left; break;
                case InteropObjects.xlLegendPosition.xlLegendPositionRight: dockStyle = System.Web.UI.DataVisualization.Charting.Docking.Right; break;
                case InteropObjects.xlLegendPosition.xlLegendPositionTop: dockStyle = System.Web.UI.DataVisualization.Charting.Docking.Top; break;
                case InteropObjects.xlLegendPosition.xlLegendPositionCorner: dockStyle = System.Web.UI.DataVisualization.Charting.Docking.Right; break;
                default: dockStyle = System.Web.UI.DataVisualization.Charting.Docking.Right; break;
            }

            return dockStyle;
        }


        /// <summary>
        /// This function returns, based on the parameter, a StringAlignment indicating the type of docking.
        /// </summary>
        /// <param name="dockType">The docking type.</param>
        /// <returns>Returns the docked position.</returns>
        public System.Drawing.StringAlignment getAlignmentByPlacement(int dockType)
        {
            // A corner placement puts the legend at the near end of its docking edge; every other
            // placement centers it.
            System.Drawing.StringAlignment alignStyle = System.Drawing.StringAlignment.Near;

            switch (dockType)
            {
                case InteropObjects.xlLegendPosition.xlLegendPositionCorner:
                    alignStyle = System.Drawing.StringAlignment.Near; break;
                default: alignStyle = System.Drawing.StringAlignment.Center; break;
            }

            return alignStyle;
        }
        

        /// <summary>
        /// Function to get the type of chart depending on its chart type (EasyXLS).
        /// </summary>
        /// <param name="chartTp">The current chart type (EasyXLS).</param>
        /// <returns>Returns a boolean which represents if a chart is reversed or not.</returns>
        /// 
        #region Retrieving the chart type from its type
        protected bool IsChartToReverseLegend(int chartTp)
        {
            // True for the scatter, doughnut, pie, clustered bar and radar families and for the
            // individual codes listed below; the result switches the legend to
            // ReversedSeriesOrder.
            bool isChartToReverse = false;

            if (IsScatterChart(chartTp)) { isChartToReverse = true; return isChartToReverse; }
            if (IsDoughnutChart(chartTp)) { isChartToReverse = true; return isChartToReverse; }
            if (IsPieChart(chartTp)) { isChartToReverse = true; return isChartToReverse; }
            if (IsClusteredBarChart(chartTp)) { isChartToReverse = true; return isChartToReverse; }
            if (IsRadarChart(chartTp)) { isChartToReverse = true; return isChartToReverse; }

            // Individual codes are listed one by one; for example xlColumnStacked (1) is not in
            // the list, so stacked columns keep the series order in the legend.
            if (chartTp == InteropObjects.xlChartType.xlColumnClustered
                || chartTp == InteropObjects.xlChartType.xlCylinderColClustered
                || chartTp == InteropObjects.xlChartType.xlPyramidColClustered
                || chartTp == InteropObjects.xlChartType.xlConeColClustered
                || chartTp == InteropObjects.xlChartType.xl3DColumnClustered
                || chartTp == InteropObjects.xlChartType.xlBarStacked
                || chartTp == InteropObjects.xlChartType.xlBarStacked100
                || chartTp == InteropObjects.xlChartType.xl3DBarStacked
                || chartTp == InteropObjects.xlChartType.xl3DBarStacked100
                || chartTp == InteropObjects.xlChartType.xlCylinderBarStacked
                || chartTp == InteropObjects.xlChartType.xlCylinderBarStacked100
                || chartTp == InteropObjects.xlChartType.xlPyramidBarStacked
                || chartTp == InteropObjects.xlChartType.xlPyramidBarStacked100
                || chartTp == InteropObjects.xlChartType.xlConeBarStacked
                || chartTp == InteropObjects.xlChartType.xlConeBarStacked100
                || chartTp == InteropObjects.xlChartType.xlLine
                || chartTp == InteropObjects.xlChartType.xlLineMarkers
                || chartTp == InteropObjects.xlChartType.xlAreaStacked
                || chartTp == InteropObjects.xlChartType.xlAreaStacked100
                || chartTp == InteropObjects.xlChartType.xl3DArea
                || chartTp == InteropObjects.xlChartType.xl3DAreaStacked
                || chartTp == InteropObjects.xlChartType.xl3DAreaStacked100)
            {
                isChartToReverse = true;
            }
            return isChartToReverse;
        }

        /// <summary>
        /// Covers only the two non-top-view surface codes; for these getChartFromSheet rebuilds the
        /// series as Line bands.
        /// </summary>
        protected bool IsSurfaceChart(int chartTp)
        {
            bool isChartSurface = false;
            if (chartTp == InteropObjects.xlChartType.xlSurface
                || chartTp == InteropObjects.xlChartType.xlSurfaceWireframe)
            {
                isChartSurface = true;
            }
            return isChartSurface;
        }
        /// <summary>
        /// Doughnut codes share the pie handling for titles, palettes, start angle and labels.
        /// </summary>
        protected bool IsDoughnutChart(int chartTp)
        {
            bool isChartDoughnut = false;
            if (chartTp == InteropObjects.xlChartType.xlDoughnut
                || chartTp == InteropObjects.xlChartType.xlDoughnutExploded)
            {
                isChartDoughnut = true;
            }
            return isChartDoughnut;
        }

        /// <summary>
        /// Bubble charts are built from the first workbook series only, after the series loop.
        /// </summary>
        protected bool IsBubbleChart(int chartTp)
        {
            bool isChartBubble = false;
            if (chartTp == InteropObjects.xlChartType.xlBubble
                || chartTp == InteropObjects.xlChartType.xlBubble3DEffect)
            {
                isChartBubble = true;
            }
            return isChartBubble;
        }

        /// <summary>
        /// Stock series are not added in the loop; their data is collected and combined into one
        /// Stock series afterwards.
        /// </summary>
        protected bool IsStockChart(int chartTp)
        {
            bool isChartStock = false;
            if (chartTp == InteropObjects.xlChartType.xlStockHLC
                || chartTp == InteropObjects.xlChartType.xlStockOHLC
                || chartTp == InteropObjects.xlChartType.xlStockVHLC
                || chartTp == InteropObjects.xlChartType.xlStockVOHLC)
            {
                isChartStock = true;
            }
            return isChartStock;
        }

        /// <summary>
        /// For these codes every point of every series gets the Exploded custom property.
        /// </summary>
        protected bool IsExplodedChart(int chartTp)
        {
            bool isChartExploded = false;
            if (chartTp == InteropObjects.xlChartType.xlPieExploded
                || chartTp == InteropObjects.xlChartType.xl3DPieExploded
                || chartTp == InteropObjects.xlChartType.xlDoughnutExploded)
            {
                isChartExploded = true;
            }
            return isChartExploded;
        }

        /// <summary>
        /// Listed codes use the workbook's perspective, elevation and rotation and force 3D on;
        /// IsClusteredChart can still turn clustering back on for xl3DColumnClustered.
        /// </summary>
        protected bool Is3DChart(int chartTp)
        {
            bool isChart3D = false;
            if (chartTp == InteropObjects.xlChartType.xl3DColumn
                || chartTp == InteropObjects.xlChartType.xl3DColumnClustered
                || chartTp == InteropObjects.xlChartType.xl3DColumnStacked100
                || chartTp == InteropObjects.xlChartType.xl3DColumnStacked
                || chartTp == InteropObjects.xlChartType.xlCylinderCol
                || chartTp == InteropObjects.xlChartType.xlConeCol
                || chartTp == InteropObjects.xlChartType.xlPyramidCol
                || chartTp == InteropObjects.xlChartType.xl3DBarStacked100
                || chartTp == InteropObjects.xlChartType.xl3DBarStacked
                || chartTp == InteropObjects.xlChartType.xl3DLine
                || chartTp == InteropObjects.xlChartType.xl3DArea
                || chartTp == InteropObjects.xlChartType.xl3DAreaStacked
                || chartTp == InteropObjects.xlChartType.xl3DAreaStacked100
                || chartTp == InteropObjects.xlChartType.xlBubble3DEffect
                || chartTp == InteropObjects.xlChartType.xl3DPie
                || chartTp == InteropObjects.xlChartType.xl3DPieExploded
                || chartTp == InteropObjects.xlChartType.xlSurface)
            {
                isChart3D = true;
            }
            return isChart3D;
        }

        /// <summary>
        /// 100 percent stacked column codes; together with Is100StackedLineChart they force a Y
        /// interval of 10.
        /// </summary>
        protected bool Is100StackedColumnChart(int chartTp)
        {
            bool is100StackedColumn = false;
            if (chartTp == InteropObjects.xlChartType.xlColumnStacked100
                || chartTp == InteropObjects.xlChartType.xl3DColumnStacked100
                || chartTp == InteropObjects.xlChartType.xlCylinderColStacked100
                || chartTp == InteropObjects.xlChartType.xlConeColStacked100
                || chartTp == InteropObjects.xlChartType.xlPyramidColStacked100)
            {
                is100StackedColumn = true;
            }
            return is100StackedColumn;
        }

        protected bool Is100StackedLineChart(int chartTp)
        {
            bool is100StackedLine = false;
            if (chartTp == InteropObjects.xlChartType.xlLineMarkersStacked100
                || chartTp == InteropObjects.xlChartType.xlLineStacked100)
            {
                is100StackedLine = true;
            }
            return is100StackedLine;
        }

        /// <summary>
        /// Area codes color the series by fill and skip marker settings.
        /// </summary>
        protected bool IsAreaChart(int chartTp)
        {
            bool isAreaChart = false;
            if (chartTp == InteropObjects.xlChartType.xlArea
                || chartTp == InteropObjects.xlChartType.xlAreaStacked
                || chartTp == InteropObjects.xlChartType.xlAreaStacked100
                || chartTp == InteropObjects.xlChartType.xl3DArea
                || chartTp == InteropObjects.xlChartType.xl3DAreaStacked
                || chartTp == InteropObjects.xlChartType.xl3DAreaStacked100)
            {
                isAreaChart = true;
            }
            return isAreaChart;
        }

        /// <summary>
        /// Pie-of-pie and bar-of-pie count as pies too, so they also go through the pie title,
        /// start angle and palette code.
        /// </summary>
        protected bool IsPieChart(int chartTp)
        {
            bool isPieChart = false;
            if (chartTp == InteropObjects.xlChartType.xlPie
                || chartTp == InteropObjects.xlChartType.xl3DPie
                || chartTp == InteropObjects.xlChartType.xlPieOfPie
                || chartTp == InteropObjects.xlChartType.xlPieExploded
                || chartTp == InteropObjects.xlChartType.xl3DPieExploded
                || chartTp == InteropObjects.xlChartType.xlBarOfPie)
            {
                isPieChart = true;
            }
            return isPieChart;
        }

        /// <summary>
        /// Cylinder codes get the Cylinder drawing style and a marker size of 0.
        /// </summary>
        protected bool IsCylinderChart(int chartTp)
        {
            bool isCylinderChart = false;
            if (chartTp == InteropObjects.xlChartType.xlCylinderColClustered
                || chartTp == InteropObjects.xlChartType.xlCylinderColStacked
                || chartTp == InteropObjects.xlChartType.xlCylinderColStacked100
                || chartTp == InteropObjects.xlChartType.xlCylinderBarClustered
                || chartTp == InteropObjects.xlChartType.xlCylinderBarStacked
                || chartTp == InteropObjects.xlChartType.xlCylinderBarStacked100
                || chartTp == InteropObjects.xlChartType.xlCylinderCol)
            {
                isCylinderChart = true;
            }
            return isCylinderChart;
        }

        /// <summary>
        /// Every horizontal bar code; these are excluded from the automatic Y scaling, the marker
        /// settings and the forced interval of 10.
        /// </summary>
        protected bool IsBarChart(int chartTp)
        {
            bool isBarChart = false;
            if (chartTp == InteropObjects.xlChartType.xlBarClustered
                || chartTp == InteropObjects.xlChartType.xlBarStacked
                || chartTp == InteropObjects.xlChartType.xlBarStacked100
                || chartTp == InteropObjects.xlChartType.xl3DBarClustered
                || chartTp == InteropObjects.xlChartType.xl3DBarStacked
                || chartTp == InteropObjects.xlChartType.xl3DBarStacked100
                || chartTp == InteropObjects.xlChartType.xlConeBarClustered
                || chartTp == InteropObjects.xlChartType.xlConeBarStacked
                || chartTp == InteropObjects.xlChartType.xlConeBarStacked100
                || chartTp == InteropObjects.xlChartType.xlCylinderBarClustered
                || chartTp == InteropObjects.xlChartType.xlCylinderBarStacked
                || chartTp == InteropObjects.xlChartType.xlCylinderBarStacked100
                || chartTp == InteropObjects.xlChartType.xlPyramidBarClustered
                || chartTp == InteropObjects.xlChartType.xlPyramidBarStacked
                || chartTp == InteropObjects.xlChartType.xlPyramidBarStacked100)
            {
                isBarChart = true;
            }
            return isBarChart;
        }

        /// <summary>
        /// Clustered codes force IsClustered on in the 3D style, even after Is3DChart turned it
        /// off.
        /// </summary>
        protected bool IsClusteredChart(int chartTp)
        {
            bool isClusteredChart = false;
            if (chartTp == InteropObjects.xlChartType.xlBarClustered
                || chartTp == InteropObjects.xlChartType.xl3DBarClustered
                || chartTp == InteropObjects.xlChartType.xl3DColumnClustered
                || chartTp == InteropObjects.xlChartType.xlColumnClustered
                || chartTp == InteropObjects.xlChartType.xlConeBarClustered
                || chartTp == InteropObjects.xlChartType.xlConeColClustered
                || chartTp == InteropObjects.xlChartType.xlCylinderBarClustered
                || chartTp == InteropObjects.xlChartType.xlCylinderColClustered
                || chartTp == InteropObjects.xlChartType.xlPyramidBarClustered
                || chartTp == InteropObjects.xlChartType.xlPyramidColClustered)
            {
                isClusteredChart = true;
            }
            return isClusteredChart;
        }

        /// <summary>
        /// Horizontal clustered bars; they also make the series loop run backwards and the legend
        /// reversed.
        /// </summary>
        protected bool IsClusteredBarChart(int chartTp)
        {
            bool isClusteredBarChart = false;
            if (chartTp == InteropObjects.xlChartType.xlBarClustered
                || chartTp == InteropObjects.xlChartType.xl3DBarClustered
                || chartTp == InteropObjects.xlChartType.xlConeBarClustered
                || chartTp == InteropObjects.xlChartType.xlCylinderBarClustered
                || chartTp == InteropObjects.xlChartType.xlPyramidBarClustered)
            {
                isClusteredBarChart = true;
            }
            return isClusteredBarChart;

        }

        /// <summary>
        /// Column codes with no clustering or stacking; they too make the series loop run from the
        /// last series to the first.
        /// </summary>
        protected bool Is3DColumnChart(int chartTp)
        {
            bool is3DColumnChart = false;
            if (chartTp == InteropObjects.xlChartType.xl3DColumn
                || chartTp == InteropObjects.xlChartType.xlCylinderCol
                || chartTp == InteropObjects.xlChartType.xlConeCol
                || chartTp == InteropObjects.xlChartType.xlPyramidCol)
            {
                is3DColumnChart = true;
            }
            return is3DColumnChart;
        }

        /// <summary>
        /// Every vertical column code; these color the series by fill and skip the forced interval
        /// of 10.
        /// </summary>
        protected bool IsColumnChart(int chartTp)
        {
            bool isColumnChart = false;
            if (chartTp == InteropObjects.xlChartType.xlColumnClustered
                || chartTp == InteropObjects.xlChartType.xlColumnStacked
                || chartTp == InteropObjects.xlChartType.xlColumnStacked100
                || chartTp == InteropObjects.xlChartType.xl3DColumnStacked
                || chartTp == InteropObjects.xlChartType.xl3DColumnStacked100
                || chartTp == InteropObjects.xlChartType.xl3DColumn
                || chartTp == InteropObjects.xlChartType.xl3DColumnClustered
                || chartTp == InteropObjects.xlChartType.xlCylinderColClustered
                || chartTp == InteropObjects.xlChartType.xlCylinderCol
                || chartTp == InteropObjects.xlChartType.xlCylinderColStacked
                || chartTp == InteropObjects.xlChartType.xlCylinderColStacked100
                || chartTp == InteropObjects.xlChartType.xlConeColClustered
                || chartTp == InteropObjects.xlChartType.xlConeColStacked
                || chartTp == InteropObjects.xlChartType.xlConeColStacked100
                || chartTp == InteropObjects.xlChartType.xlConeCol
                || chartTp == InteropObjects.xlChartType.xlPyramidColClustered
                || chartTp == InteropObjects.xlChartType.xlPyramidColStacked
                || chartTp == InteropObjects.xlChartType.xlPyramidColStacked100
                || chartTp == InteropObjects.xlChartType.xlPyramidCol)
            {
                isColumnChart = true;
            }

            return isColumnChart;
        }

        /// <summary>
        /// Stacked, but not 100 percent stacked, column codes; their automatic Y peak is the stack
        /// height rather than a single value.
        /// </summary>
        protected bool IsColumnStackedChart(int chartTp)
        {
            bool isColumnStackedChart = false;

            if (chartTp == InteropObjects.xlChartType.xlColumnStacked
                || chartTp == InteropObjects.xlChartType.xl3DColumnStacked
                || chartTp == InteropObjects.xlChartType.xlCylinderColStacked
                || chartTp == InteropObjects.xlChartType.xlConeColStacked
                || chartTp == InteropObjects.xlChartType.xlPyramidColStacked)
            {
                isColumnStackedChart = true;
            }

            return isColumnStackedChart;
        }

        /// <summary>
        /// All 100 percent stacked codes across column, bar, line and area; they skip automatic Y
        /// scaling and, with a General number format, get "{0}%" labels.
        /// </summary>
        protected bool Is100Stacked(int chartTp)
        {
            bool is100Stacked = false;
            if (chartTp == InteropObjects.xlChartType.xlColumnStacked100
                || chartTp == InteropObjects.xlChartType.xl3DColumnStacked100
                || chartTp == InteropObjects.xlChartType.xlCylinderColStacked100
                || chartTp == InteropObjects.xlChartType.xlConeColStacked100
                || chartTp == InteropObjects.xlChartType.xlPyramidColStacked100
                || chartTp == InteropObjects.xlChartType.xlBarStacked100
                || chartTp == InteropObjects.xlChartType.xl3DBarStacked100
                || chartTp == InteropObjects.xlChartType.xlCylinderBarStacked100
                || chartTp == InteropObjects.xlChartType.xlConeBarStacked100
                || chartTp == InteropObjects.xlChartType.xlPyramidBarStacked100
                || chartTp == InteropObjects.xlChartType.xlLineStacked100
                || chartTp == InteropObjects.xlChartType.xlLineMarkersStacked100
                || chartTp == InteropObjects.xlChartType.xlAreaStacked100
                || chartTp == InteropObjects.xlChartType.xl3DAreaStacked100)
            {
                is100Stacked = true;
            }
            return is100Stacked;
        }

        /// <summary>
        /// Scatter codes read categories as integers and have the legend reversed.
        /// </summary>
        protected bool IsScatterChart(int chartTp)
        {
            bool isScatterChart = false;
            if (chartTp == InteropObjects.xlChartType.xlXYScatter
                || chartTp == InteropObjects.xlChartType.xlXYScatterLines
                || chartTp == InteropObjects.xlChartType.xlXYScatterLinesNoMarkers
                || chartTp == InteropObjects.xlChartType.xlXYScatterSmooth
                || chartTp == InteropObjects.xlChartType.xlXYScatterSmoothNoMarkers)
            {
                isScatterChart = true;
            }
            return isScatterChart;
        }

        protected bool IsRadarChart(int chartTp)
        {
            bool isRadarChart = false;
            if (chartTp == InteropObjects.xlChartType.xlRadar
                || chartTp == InteropObjects.xlChartType.xlRadarFilled
                || chartTp == InteropObjects.xlChartType.xlRadarMarkers)
            {
                isRadarChart = true;
            }
            return isRadarChart;
        }
        #endregion

        #region Get Maximum information from values
        /// <summary>
        /// Function to get the maximum value from a vector of values.
        /// </summary>
        /// <param name="valY">The vector of values.</param>
        /// <returns>The maximum value.</returns>
        protected double getMaxValueFrom(double[] valY)
        {
            // Starts at 0, so an empty or all-negative array returns 0 rather than its largest
            // element.
            double max = 0.0;
            for (int i = 0; i < valY.Count(); i++)
            {
                if (max < valY[i])
                    max = valY[i];
            }
            return max;
        }

        /// <summary>
        /// Function to get the maximum value's position from a vector of values.
        /// </summary>
        /// <param name="valY">The vector of values.</param>
        /// <returns>The maximum value's position.</returns>
        protected int getMaxValuePositionFrom(double[] valY)
        {
            // Returns the index of the first largest positive value; ties keep the earlier index
            // and non-positive input returns 0. Example: {3, 7, 7} gives 1.
            int pos = 0;
            double max = 0.0;
            for (int i = 0; i < valY.Count(); i++)
            {
                if (max < valY[i])
                {
                    max = valY[i];
                    pos = i;
                }
            }
            return pos;
        }
        #endregion

        /// <summary>
        /// Builds the category axis from the workbook X axis: title, label style, line, tick marks,
        /// crossing, scale limits and both gridline sets, with every color resolved through the
        /// theme.
        /// </summary>
        protected Axis configureXAxis(ExcelAxis xlsXAxis, int ChartType, ExcelChartArea excelChartArea, ExcelChart excelChart, ExcelTheme xlsTheme)
        {
            Axis xAxis = new Axis(); //treated as a category axis in System.Web.DataVisualization.Charting

            ExcelTitle xAxisTitle = xlsXAxis.getAxisTitle();
            EasyXLS.Drawings.Formatting.FontFormat titleFontFormat = xAxisTitle.getFontFormat();

            xAxis.Title = xAxisTitle.getText();
            // The title font is built from the resolved face name and size only.
            xAxis.TitleFont = new Font(getObjectFontName(titleFontFormat, xlsTheme), titleFontFormat.getFontSize());
            xAxis.TitleForeColor = getObjectForegroundColor(titleFontFormat, xlsTheme);
            xAxis.Name = xAxisTitle.getText();
            xAxis.TitleAlignment = StringAlignment.Center;

            //axis properties
            xAxis.IsLogarithmic = xlsXAxis.IsLogarithmicScale();
            xAxis.IsLabelAutoFit = true;
            xAxis.IsMarginVisible = true;
            // Only the Low tick label position sets IsMarksNextToAxis to true.
            xAxis.IsMarksNextToAxis = isLabelNextToAxis(xlsXAxis.getTickMarkLabel());

            #region Label Style
            EasyXLS.Drawings.Formatting.FontFormat labelsFontFormat = xlsXAxis.getFontFormat();
            EasyXLS.Drawings.Formatting.AlignmentFormat labelsAlignmentFormat = xlsXAxis.getAlignmentFormat();
            LabelStyle xAxisLabelStyle = new LabelStyle();

            xAxisLabelStyle.Font = new Font(getObjectFontName(labelsFontFormat, xlsTheme), labelsFontFormat.getFontSize());
            xAxisLabelStyle.ForeColor = getObjectForegroundColor(labelsFontFormat, xlsTheme);
            // Labels keep the workbook text rotation; any nonzero angle turns auto-fit off below,
            // since auto-fit may otherwise change the angle.
            xAxisLabelStyle.Angle = labelsAlignmentFormat.getTextAngle();
            xAxisLabelStyle.Enabled = true;
            xAxisLabelStyle.IsEndLabelVisible = true;

            if (xAxisLabelStyle.Angle != 0)
                xAxis.IsLabelAutoFit = false;

            // A non-General format is first tried as a date or time pattern through
            // EasyXLSGridFormat.FormatTheDateAndTime; an empty result means the raw workbook
            // format is used. getChartFromSheet checks this Format for '/' to treat categories as
            // dates.
            if (xlsXAxis.getNumberFormat() != "General")
            {
                string dateFormat = "";
                dateFormat = EasyXLSGridFormat.FormatTheDateAndTime(xlsXAxis.getNumberFormat());
                xAxisLabelStyle.Format = (dateFormat != "" ? dateFormat : xlsXAxis.getNumberFormat());
            }
            xAxis.LabelStyle = xAxisLabelStyle;
            xAxis.LabelAutoFitStyle = LabelAutoFitStyles.DecreaseFont;

            #endregion Label Style
            #region rest of properties

            // A fixed major unit becomes the interval; otherwise every category gets its own label
            // with interval 1.
            if (!xlsXAxis.IsAutomaticMajorUnit())
            {
                xAxis.Interval = xlsXAxis.getMajorUnit();
            }
            else xAxis.Interval = 1;


            EasyXLS.Drawings.Formatting.LineColorFormat axisLineColorFormat = xlsXAxis.getLineColorFormat();
            // -1 keeps axis colors out of the series palette; see getObjectLineColor.
            xAxis.LineColor = getObjectLineColor(axisLineColorFormat, xlsTheme, -1);
            EasyXLS.Drawings.Formatting.LineStyleFormat axisLineStyleFormat = xlsXAxis.getLineStyleFormat();
            xAxis.LineDashStyle = getChartLineStyle(axisLineStyleFormat.getDashType());
            // Fractional widths are rounded up to whole pixels, so the 0.75 axis default becomes
            // 1.
            xAxis.LineWidth = (int)Math.Ceiling(getObjectWidth(
                axisLineColorFormat,
                axisLineStyleFormat,
                "axis")); /*case xlAxis*/

            //Major Tick Marks
            xAxis.MajorTickMark.TickMarkStyle = getTickMarkStyle(xlsXAxis.getMajorTickMarkType());
            // Tick marks are configured only when visible and reuse the axis line color, width and
            // dash style.
            if (xAxis.MajorTickMark.TickMarkStyle != TickMarkStyle.None)
            {
                xAxis.MajorTickMark.Enabled = true;
                xAxis.MajorTickMark.LineColor = getObjectLineColor(axisLineColorFormat, xlsTheme, -1);
                xAxis.MajorTickMark.LineWidth = (int)(Math.Ceiling(getObjectWidth(
                    axisLineColorFormat,
                    axisLineStyleFormat,
                    "tickMarks"))); /*case xlTickMarkLabels*/
                xAxis.MajorTickMark.LineDashStyle = getChartLineStyle(axisLineStyleFormat.getDashType());
                if (!xlsXAxis.IsAutomaticMajorUnit())
                {
                    xAxis.MajorTickMark.Interval = xlsXAxis.getMajorUnit();
                }
            }

            // Minor Tick Marks
            xAxis.MinorTickMark.TickMarkStyle = getTickMarkStyle(xlsXAxis.getMinorTickMarkType());
            if (xAxis.MinorTickMark.TickMarkStyle != TickMarkStyle.None)
            {
                xAxis.MinorTickMark.Enabled = true;
                xAxis.MinorTickMark.LineColor = getObjectLineColor(axisLineColorFormat, xlsTheme, -1);
                xAxis.MinorTickMark.LineWidth = (int)(Math.Ceiling(getObjectWidth(
                    axisLineColorFormat,
                    axisLineStyleFormat,
                    "tickMarks"))); /*case xlTickMarkLabels*/
                xAxis.MinorTickMark.LineDashStyle = getChartLineStyle(axisLineStyleFormat.getDashType());
                if (!xlsXAxis.IsAutomaticMinorUnit())
                {
                    xAxis.MinorTickMark.Interval = xlsXAxis.getMinorUnit();
                }
                else
                {
                    // An automatic minor unit places a minor tick halfway between two categories.
                    xAxis.MinorTickMark.Interval = 0.5;
                }
            }

            // The workbook cross value applies only when the value axis does not cross between
            // categories.
            if (!xlsXAxis.IsCrossedBetweenCategories())
            {
                xAxis.Crossing = xlsXAxis.getCrossValue();
            }

            xAxis.IsReversed = xlsXAxis.IsReverseOrder();

            // A fixed minimum of exactly 0 makes the axis start at zero; with an automatic
            // minimum, line codes 20 to 26 start away from zero and all other types start at zero.
            if (!xlsXAxis.IsAutomaticMinimumValue())
            {
                xAxis.IsStartedFromZero = xlsXAxis.getMinimumValue() == 0.0;
            }
            else
            {
                if (ChartType >= InteropObjects.xlChartType.xlLine && ChartType <= InteropObjects.xlChartType.xl3DLine)
                {
                    xAxis.IsStartedFromZero = false;
                }
                else xAxis.IsStartedFromZero = true;
            }

            if (!xlsXAxis.IsAutomaticMaximumValue())
            {
                xAxis.Maximum = xlsXAxis.getMaximumValue();
            }

            if (!xlsXAxis.IsAutomaticMinimumValue())
            {
                xAxis.Minimum = xlsXAxis.getMinimumValue();
            }
            else
            {
                // The same line range gives an automatic minimum of 1.0, while other types get
                // 0.0; a fixed workbook minimum is used as is.
                if (ChartType >= InteropObjects.xlChartType.xlLine && ChartType <= InteropObjects.xlChartType.xl3DLine)
                {
                    xAxis.Minimum = 1.0;
                }
                else xAxis.Minimum = 0.0;
            }

            // Major and Minor Grids
            // Major Grid Lines
            EasyXLS.Charts.ExcelChartGridlines majorGridlines = excelChart.easy_getXAxisMajorGridlines();
            EasyXLS.Drawings.Formatting.LineColorFormat majorGridlinesLineColorFormat = majorGridlines.getLineColorFormat();
            EasyXLS.Drawings.Formatting.LineStyleFormat majorGridlinesLineStyleFormat = majorGridlines.getLineStyleFormat();
            System.Web.UI.DataVisualization.Charting.Grid majorGridlinesX = new System.Web.UI.DataVisualization.Charting.Grid();

            majorGridlinesX.Enabled = majorGridlines.IsVisible();
            majorGridlinesX.LineColor = getObjectLineColor(majorGridlinesLineColorFormat, xlsTheme, -1);
            majorGridlinesX.LineDashStyle = getChartLineStyle(majorGridlinesLineStyleFormat.getDashType());
            majorGridlinesX.LineWidth = (int)(Math.Ceiling(getObjectWidth(
                    majorGridlinesLineColorFormat,
                    majorGridlinesLineStyleFormat,
                    "gridLines")));
            // Major gridlines follow the axis interval, so a fixed major unit of 2 draws a line at
            // every second category.
            majorGridlinesX.Interval = xAxis.Interval;
            xAxis.MajorGrid = majorGridlinesX;

            // Minor Grid Lines
            EasyXLS.Charts.ExcelChartGridlines minorGridlines = excelChart.easy_getXAxisMinorGridlines();
            EasyXLS.Drawings.Formatting.LineColorFormat minorGridlinesLineColorFormat = minorGridlines.getLineColorFormat();
            EasyXLS.Drawings.Formatting.LineStyleFormat minorGridlinesLineStyleFormat = minorGridlines.getLineStyleFormat();

            // An automatic minor unit draws minor gridlines every 2 units, while minor tick marks
            // use 0.5.
            double interval = xlsXAxis.IsAutomaticMinorUnit() ? 2 : xlsXAxis.getMinorUnit();

            System.Web.UI.DataVisualization.Charting.Grid minorGridlinesX = new System.Web.UI.DataVisualization.Charting.Grid();

            minorGridlinesX.Enabled = minorGridlines.IsVisible();
            minorGridlinesX.LineColor = getObjectLineColor(minorGridlinesLineColorFormat, xlsTheme, -1);
            minorGridlinesX.LineDashStyle = getChartLineStyle(minorGridlinesLineStyleFormat.getDashType());
            minorGridlinesX.LineWidth = (int)(Math.Ceiling(getObjectWidth(
                    minorGridlinesLineColorFormat,
                    minorGridlinesLineStyleFormat,
                    "gridLines")));
            minorGridlinesX.Interval = interval;
            xAxis.MinorGrid = minorGridlinesX;

            #endregion

            return xAxis;
        }


        /// <summary>
        /// Builds the value axis from the workbook Y axis in the same way as configureXAxis, adding
        /// percent label formats and leaving the automatic interval for getChartFromSheet to
        /// compute from the data.
        /// </summary>
        protected Axis configureYAxis(ExcelAxis xlsYAxis, int ChartType, ExcelChartArea excelChartArea, ExcelChart excelChart, ExcelTheme xlsTheme)
        {
            Axis yAxis = new Axis(); // treated as a value axis in System.Web.DataVisualization.Charting
            // The crossing is set only when the workbook fixes where the category axis crosses;
            // otherwise the control keeps its own choice.
            if (!xlsYAxis.IsAutomaticCategoryAxisCrossesValue())
            {
                yAxis.Crossing = xlsYAxis.getCrossValue();
            }

            ExcelTitle yAxisTitle = xlsYAxis.getAxisTitle();
            EasyXLS.Drawings.Formatting.FontFormat titleFontFormat = yAxisTitle.getFontFormat();

            yAxis.Title = yAxisTitle.getText();
            yAxis.TitleFont = new Font(getObjectFontName(titleFontFormat, xlsTheme), titleFontFormat.getFontSize());
            yAxis.TitleForeColor = getObjectForegroundColor(titleFontFormat, xlsTheme);

            //axis properties
            yAxis.IsLabelAutoFit = true;
            yAxis.IsMarksNextToAxis = isLabelNextToAxis(xlsYAxis.getTickMarkLabel());


            //labels format
            #region Label Style
            EasyXLS.Drawings.Formatting.FontFormat labelsFontFormat = xlsYAxis.getFontFormat();
            EasyXLS.Drawings.Formatting.AlignmentFormat labelsAlignmentFormat = xlsYAxis.getAlignmentFormat();
            LabelStyle yAxisLabelStyle = new LabelStyle();

            yAxisLabelStyle.Font = new Font(getObjectFontName(labelsFontFormat, xlsTheme), labelsFontFormat.getFontSize());
            yAxisLabelStyle.ForeColor = getObjectForegroundColor(labelsFontFormat, xlsTheme);
            yAxisLabelStyle.Angle = labelsAlignmentFormat.getTextAngle();
            yAxisLabelStyle.Enabled = true;

            if (xlsYAxis.getNumberFormat() != "General")
            {
                // A percent format is rewritten by wrapping the text before the first '%' in
                // braces: "0.0%" becomes "{0.0}%"; anything after that '%' is dropped.
                if (xlsYAxis.getNumberFormat().Contains("%"))
                {
                    int index = xlsYAxis.getNumberFormat().IndexOf("%");
                    string labelFormat = "{" + xlsYAxis.getNumberFormat().Substring(0, index) + "}%";
                    yAxisLabelStyle.Format = labelFormat;
                }
                else
                {
                    yAxisLabelStyle.Format = xlsYAxis.getNumberFormat();
                }
            }

            // Auto-fit is turned off for rotated labels so the workbook angle is kept.
            if (yAxisLabelStyle.Angle != 0)
                yAxis.IsLabelAutoFit = false;

            yAxis.LabelStyle = yAxisLabelStyle;
            yAxis.LabelAutoFitStyle = LabelAutoFitStyles.DecreaseFont;
            // Auto-fit may shrink label fonts down to 5 points but no further.
            yAxis.LabelAutoFitMinFontSize = 5;
            #endregion Label Style

            #region Other properties
            // With an automatic major unit the interval is left unset here; getChartFromSheet sets
            // it after the series values are read.
            if (!xlsYAxis.IsAutomaticMajorUnit())
            {
                yAxis.Interval = xlsYAxis.getMajorUnit();
            }

            EasyXLS.Drawings.Formatting.LineColorFormat axisLineColorFormat = xlsYAxis.getLineColorFormat();
            yAxis.LineColor = getObjectLineColor(axisLineColorFormat, xlsTheme, -1);
            EasyXLS.Drawings.Formatting.LineStyleFormat axisLineStyleFormat = xlsYAxis.getLineStyleFormat();
            yAxis.LineDashStyle = getChartLineStyle(axisLineStyleFormat.getDashType());
            yAxis.LineWidth = (int)Math.Ceiling(getObjectWidth(
                    axisLineColorFormat,
                    axisLineStyleFormat,
                    "axis")); /*case xlAxis*/

            //Major Tick Marks
            yAxis.MajorTickMark.TickMarkStyle = getTickMarkStyle(xlsYAxis.getMajorTickMarkType());
            if (yAxis.MajorTickMark.TickMarkStyle != TickMarkStyle.None)
            {
                yAxis.MajorTickMark.Enabled = true;
                yAxis.MajorTickMark.LineColor = getObjectLineColor(axisLineColorFormat, xlsTheme, -1);
                yAxis.MajorTickMark.LineWidth = (int)(Math.Ceiling(getObjectWidth(
                    axisLineColorFormat,
                    axisLineStyleFormat,
                    "tickMarks"))); /*case xlTickMarkLabels*/
                yAxis.MajorTickMark.LineDashStyle = getChartLineStyle(axisLineStyleFormat.getDashType());
                if (!xlsYAxis.IsAutomaticMajorUnit())
                {
                    yAxis.MajorTickMark.Interval = xlsYAxis.getMajorUnit();
                }
            }

            // Minor Tick Marks
            yAxis.MinorTickMark.TickMarkStyle = getTickMarkStyle(xlsYAxis.getMinorTickMarkType());
            if (yAxis.MinorTickMark.TickMarkStyle != TickMarkStyle.None)
            {
                yAxis.MinorTickMark.Enabled = true;
                yAxis.MinorTickMark.LineColor = getObjectLineColor(axisLineColorFormat, xlsTheme, -1);
                yAxis.MinorTickMark.LineWidth = (int)(Math.Ceiling(getObjectWidth(
                    axisLineColorFormat,
                    axisLineStyleFormat,
                    "tickMarks"))); /*case xlTickMarkLabels*/
                yAxis.MinorTickMark.LineDashStyle = getChartLineStyle(axisLineStyleFormat.getDashType());
                if (!xlsYAxis.IsAutomaticMinorUnit())
                {
                    yAxis.MinorTickMark.Interval = xlsYAxis.getMinorUnit();
                }
                else
                {
                    // An automatic minor unit on the value axis uses 2, unlike 0.5 on the category
                    // axis; the minor grid below copies this interval.
                    yAxis.MinorTickMark.Interval = 2;
                }
            }

            yAxis.IsReversed = xlsYAxis.IsReverseOrder();

            if (!xlsYAxis.IsAutomaticMaximumValue())
            {
                yAxis.Maximum = xlsYAxis.getMaximumValue();
            }

            if (!xlsYAxis.IsAutomaticMinimumValue())
            {
                yAxis.Minimum = xlsYAxis.getMinimumValue();
            }

            yAxis.IsLogarithmic = xlsYAxis.IsLogarithmicScale();

            // Major and Minor Grids
            // Major Grid Lines
            EasyXLS.Charts.ExcelChartGridlines majorGridlines = excelChart.easy_getYAxisMajorGridlines();
            EasyXLS.Drawings.Formatting.LineColorFormat majorGridlinesLineColorFormat = majorGridlines.getLineColorFormat();
            EasyXLS.Drawings.Formatting.LineStyleFormat majorGridlinesLineStyleFormat = majorGridlines.getLineStyleFormat();
            System.Web.UI.DataVisualization.Charting.Grid majorGridlinesY = new System.Web.UI.DataVisualization.Charting.Grid();

            majorGridlinesY.Enabled = majorGridlines.IsVisible();
            // The major grid copies the interval as it stands now; getChartFromSheet changes
            // yAxis.Interval later and updates the grid interval only in its zero-interval branch.
            majorGridlinesY.Interval = yAxis.Interval;
            majorGridlinesY.LineColor = getObjectLineColor(majorGridlinesLineColorFormat, xlsTheme, -1);
            majorGridlinesY.LineWidth = (int)(Math.Ceiling(getObjectWidth(
                    majorGridlinesLineColorFormat,
                    majorGridlinesLineStyleFormat,
                    "gridLines")));
            majorGridlinesY.LineDashStyle = getChartLineStyle(majorGridlinesLineStyleFormat.getDashType());
            yAxis.MajorGrid = majorGridlinesY;

            // Minor Grid Lines
            EasyXLS.Charts.ExcelChartGridlines minorGridlines = excelChart.easy_getYAxisMinorGridlines();
            EasyXLS.Drawings.Formatting.LineColorFormat minorGridlinesLineColorFormat = minorGridlines.getLineColorFormat();
            EasyXLS.Drawings.Formatting.LineStyleFormat minorGridlinesLineStyleFormat = minorGridlines.getLineStyleFormat();

            double interval = xlsYAxis.IsAutomaticMinorUnit() ? 2 : xlsYAxis.getMinorUnit();

            System.Web.UI.DataVisualization.Charting.Grid minorGridlinesY = new System.Web.UI.DataVisualization.Charting.Grid();

            minorGridlinesY.Enabled = minorGridlines.IsVisible();
            minorGridlinesY.LineColor = getObjectLineColor(minorGridlinesLineColorFormat, xlsTheme, -1);
            minorGridlinesY.LineWidth = (int)(Math.Ceiling(getObjectWidth(
                    minorGridlinesLineColorFormat,
                    minorGridlinesLineStyleFormat,
                    "gridLines")));
            minorGridlinesY.LineDashStyle = getChartLineStyle(minorGridlinesLineStyleFormat.getDashType());
            // The minor grid shares the minor tick interval, for example 2 when the minor unit is
            // automatic.
            minorGridlinesY.Interval = yAxis.MinorTickMark.Interval;
            yAxis.MinorGrid = minorGridlinesY;

            // 100 percent stacked charts with a General format get "{0}%" labels; this writes into
            // the LabelStyle object assigned above.
            if (xlsYAxis.getNumberFormat() == "General")
            {
                if (Is100Stacked(ChartType))
                {
                    yAxis.LabelStyle.Format = "{0}%";
                }
            }
            #endregion
            return yAxis;
        }

        /// <summary>
        /// Function to get the chart index which is located in the top most left corner (comparing to other found charts in the selected area).
        /// </summary>
        /// <param name="chartIdx">The chart indexes with their start column and start row.</param>
        /// <returns>The index of the top most left chart.</returns>
        protected int GetTheMinimumPosition(Dictionary<int, int[]> chartIdx)
        {
            // Returns the key with the smallest row, breaking ties by the smallest column;
            // value[0] is the column and value[1] the row. Example: {5:[3,2], 8:[1,2], 9:[0,4]}
            // returns 8. Entries equal in both keep the one enumerated first, and an empty
            // dictionary returns 0.
            int ret = 0;
            int minCol = Int32.MaxValue;
            int minRow = Int32.MaxValue;

            foreach (int key in chartIdx.Keys)
            {
                int[] value = chartIdx[key];
                if (((value[0] < minCol) && (value[1] < minRow)) ||
                        (value[1] < minRow) ||
                        ((value[0] < minCol) && (value[1] == minRow)))
                {
                    minCol = value[0];
                    minRow = value[1];
                    ret = key;
                }
            }

            return ret;
        }

        /// <summary>
        /// Function to get the minimum value from a vector of values.
        /// </summary>
        /// <param name="array">The vector of values.</param>
        /// <returns>The minimum value.</returns>
        private double FindMinimumScale(double[] array)
        {
            // Returns double.MaxValue for an empty array; the result becomes the BubbleScaleMin
            // property.
            double min = double.MaxValue;
            for (int i = 0; i < array.Count(); i++)
            {
                if (array[i] < min)
                    min = array[i];
            }
            return min;
        }


        /// <summary>
        /// Function to get the maximum value from a vector of values.
        /// </summary>
        /// <param name="array">The vector of values.</param>
        /// <returns>The maximum value.</returns>
        private double FindMaximumScale(double[] array)
        {
            // Returns double.MinValue for an empty array; the result feeds BubbleScaleMax and the
            // surface band count.
            double max = double.MinValue;
            for (int i = 0; i < array.Count(); i++)
            {
                if (array[i] > max)
                    max = array[i];
            }
            return max;
        }


        /// <summary>
        /// Function to get the chart from an Excel document's sheet.
        /// </summary>
        /// <param name="chartIndex">The chart index (chart which will be returned).</param>
        /// <param name="excelDoc">The Excel document.</param>
        /// <param name="SheetNumber">The sheet number which contains the desired chart..</param>
        /// <param name="isDashboard">A Boolean which tells if the desired chart is part of a dashboard.</param>
        /// <returns>The Chart.</returns>
        public KeyValuePair<Chart, string> getChartFromSheet(int chartIndex, ExcelDocument excelDoc, int SheetNumber, bool isDashboard)
        {
            KeyValuePair<Chart, string> pairChartNameFileTime;

            // The sheet may be a worksheet, which can hold many charts, or a chart sheet, which
            // holds one.
            ExcelSheet xlsSheet = excelDoc.easy_getSheetAt(SheetNumber);

            ExcelChart excelChart;
            // On a chart sheet chartIndex does not select the chart; it is still used for the
            // chart area name and the PNG file name.
            if (xlsSheet is ExcelWorksheet)
            {
                ExcelWorksheet xlsWorksheet = (ExcelWorksheet)xlsSheet;
                excelChart = xlsWorksheet.easy_getChartAt(chartIndex);
            }
            else 
            {
                ExcelChartSheet chartSheet = (ExcelChartSheet)xlsSheet;
                excelChart = chartSheet.easy_getExcelChart();
            }
            
            // The theme resolves every theme color and every BODY or HEADINGS font used below.
            ExcelTheme xlTheme = excelDoc.getTheme();

            // some additional formats for the chart
            #region chart properties
            //chart area from EasyXLS
            ExcelChartArea excelChartArea = excelChart.easy_getChartArea();
            int chartType = excelChart.easy_getChartType();

            // System.Web.UI.DataVisualization.Charting stuff
            Chart webChart = new Chart();
            ChartArea webChartArea = new ChartArea();

            ExcelPlotArea excelPlotArea = excelChart.easy_getPlotArea();

            //chart back color
            EasyXLS.Drawings.Formatting.FillFormat chartFillFormat = excelChartArea.getFillFormat();
            // -1 keeps the chart background out of the series palette.
            webChart.BackColor = getObjectBackColor(chartFillFormat, xlTheme, -1);

            //chart area back color
            EasyXLS.Drawings.Formatting.FillFormat plotAreaFillFormat = excelPlotArea.getFillFormat();
            // The test reads only the direct background color, so a plot area without one,
            // including one colored only through the theme, takes the chart's background.
            if (plotAreaFillFormat.getBackground().IsEmpty == true)
            {
                webChartArea.BackColor = webChart.BackColor;
            }
            else
            {
                webChartArea.BackColor = getObjectBackColor(plotAreaFillFormat, xlTheme, -1);
            }

            // Chart Showing Border Messes Up the Display of the Chart Image
            webChart.BorderSkin.SkinStyle = BorderSkinStyle.None;
            // Dashboard charts get a solid gray one-pixel outline; the border skin stays None in
            // both cases.
            if (isDashboard)
            {
                webChart.BorderSkin.SkinStyle = BorderSkinStyle.None;
                webChart.BorderSkin.BackColor = Color.Gray;
                webChart.BorderSkin.PageColor = Color.Gray;
                webChart.BorderlineDashStyle = ChartDashStyle.Solid;
                webChart.BorderlineWidth = 1;
                webChart.BorderlineColor = Color.Gray;
            }

            // chart area line
            EasyXLS.Drawings.Formatting.LineColorFormat chartAreaLineColorFormat = excelChartArea.getLineColorFormat();
            EasyXLS.Drawings.Formatting.LineStyleFormat chartAreaLineStyleFormat = excelChartArea.getLineStyleFormat();
            webChartArea.BorderColor = getObjectLineColor(chartAreaLineColorFormat, xlTheme, -1);
            
            // The area is named after the chart index, for example "0"; later code reaches it
            // through ChartAreas[0] because it is the only area.
            webChartArea.Name = chartIndex.ToString();

            webChart.AlignDataPointsByAxisLabel(PointSortOrder.Descending);
            #endregion

            #region chart title
            ExcelTitle chartTitle = excelChart.getChartTitle();

            #region chart title properties
            //the title properties
            EasyXLS.Drawings.AlignDrawingObject titleDrawingObject = chartTitle;
            Title webChartTitle = new Title();

            EasyXLS.Drawings.Formatting.AlignmentFormat titleAlignmentFormat = titleDrawingObject.getAlignmentFormat();
            // Title alignment combines the workbook's horizontal and vertical alignment strings
            // through getAlignment.
            webChartTitle.Alignment = getAlignment(titleDrawingObject.getAlignmentFormat());

            EasyXLS.Drawings.Formatting.FontFormat titleFontFormat = titleDrawingObject.getFontFormat();

            FontStyle fontStyle = getFontStyle(titleFontFormat);

            // Automatic size and style fall back to 18 point bold; an explicit size or style in
            // the workbook replaces each one separately.
            float fontSize = CHART_TITLE_AUTOMATIC_FONT_SIZE;
            FontStyle fontStyleWeb = CHART_TITLE_AUTOMATIC_FONT_STYLE;
            if (!titleFontFormat.IsAutomaticFontSize())
                fontSize = titleFontFormat.getFontSize();
            if (!titleFontFormat.IsAutomaticFontStyle())
                fontStyleWeb = fontStyle;

            Font titleFont = new Font(getObjectFontName(titleFontFormat, xlTheme), fontSize, fontStyleWeb);

            webChartTitle.ForeColor = getObjectForegroundColor(titleFontFormat, xlTheme);
            webChartTitle.Font = titleFont;

            EasyXLS.Drawings.Formatting.FillFormat titleFillFormat = titleDrawingObject.getFillFormat();
            // A title without a direct background color takes the chart background instead of
            // getObjectBackColor's white default.
            webChartTitle.BackColor = getObjectBackColor(titleFillFormat, xlTheme, -1);
            if (titleFillFormat.getBackground().IsEmpty)
                webChartTitle.BackColor = webChart.BackColor;
            #endregion

            webChartTitle.Text = chartTitle.getText();
            webChart.Titles.Add(webChartTitle);
            #endregion

            #region 3D properties for the chartArea
            ChartArea3DStyle webChartArea3DStyle = new ChartArea3DStyle(webChartArea);
            // Enable3D starts as the inverse of easy_Use3DPerspective; Is3DChart types force it
            // on, and its final value decides how PointWidth is set for each series.
            webChartArea3DStyle.Enable3D = !excelChart.easy_Use3DPerspective();

            if (Is3DChart(chartType))
            {
                // Non-pie 3D types use half the workbook perspective; pies are set again below
                // with the full value.
                webChartArea3DStyle.Perspective = (excelChart.easy_get3DPerspective() / 2);
                webChartArea3DStyle.Inclination = excelChart.easy_get3DElevation();
                webChartArea3DStyle.Rotation = excelChart.easy_get3DRotation();

                webChartArea3DStyle.Enable3D = true;
                // 3D types draw series one behind another, other types side by side; clustered
                // codes switch clustering back on just below.
                webChartArea3DStyle.IsClustered = false;
                webChartArea3DStyle.IsRightAngleAxes = !excelChart.easy_Use3DPerspective();
            }
            else
            {
                webChartArea3DStyle.IsClustered = true;
            }
            
            if (IsClusteredChart(chartType))
            {
                webChartArea3DStyle.IsClustered = true;
            }
            
            webChartArea3DStyle.LightStyle = LightStyle.Simplistic;

            // Non-pie types, doughnuts included, use the series gap as the 3D gap depth; pies
            // instead get the full perspective, doubled elevation and the rotation, so a pie
            // elevation of 15 gives an inclination of 30.
            if (!IsPieChart(chartType) || IsDoughnutChart(chartType))
            {
                webChartArea3DStyle.PointGapDepth = excelChart.easy_getSeriesGap();
            }
            else
            {
                webChartArea3DStyle.Perspective = excelChart.easy_get3DPerspective();
                webChartArea3DStyle.Inclination = excelChart.easy_get3DElevation() * 2;
                webChartArea3DStyle.Rotation = excelChart.easy_get3DRotation();
            }

            webChartArea.Area3DStyle = webChartArea3DStyle;
            #endregion

            #region xAxis
            // configure XAxis
            ExcelAxis xlsXAxis = excelChart.easy_getCategoryXAxis(); // treated as a category axis in System.Web.DataVisualization.Charting
            // Both axis builders also read the chart's gridlines, so the chart is passed along
            // with the axis.
            Axis xAxis = configureXAxis(xlsXAxis, chartType, excelChartArea, excelChart, xlTheme);

            webChartArea.AxisX = xAxis;
            #endregion xAxis

            #region yAxis
            ExcelAxis xlsYAxis = excelChart.easy_getValueYAxis(); // treated as a value axis in System.Web.DataVisualization.Charting
            Axis yAxis = configureYAxis(xlsYAxis, chartType, excelChartArea, excelChart, xlTheme);
            webChartArea.AxisY = yAxis;
            #endregion yAxis

            // The area is added only after both axes are assigned.
            webChart.ChartAreas.Add(webChartArea);

            #region AXES_CROSS_AT_MAXIMUM_VALUE
            // When the value axis crosses at its maximum, the Y crossing moves to double.MaxValue
            // and the X major tick marks change side: InsideArea becomes OutsideArea and
            // OutsideArea becomes AcrossAxis.
            if (xlsYAxis.IsMaximumCross() == true)
            {
                yAxis.Crossing = double.MaxValue;
                if (xAxis.MajorTickMark.TickMarkStyle == TickMarkStyle.InsideArea)
                {
                    xAxis.MajorTickMark.TickMarkStyle = TickMarkStyle.OutsideArea;
                }
                else if (xAxis.MajorTickMark.TickMarkStyle == TickMarkStyle.OutsideArea)
                {
                    xAxis.MajorTickMark.TickMarkStyle = TickMarkStyle.AcrossAxis;
                }
            }
            // Volume stock types skip the category-axis maximum crossing; for other types the Y
            // major tick marks swap between InsideArea and OutsideArea.
            if (chartType != InteropObjects.xlChartType.xlStockVHLC && chartType != InteropObjects.xlChartType.xlStockVOHLC)
            {
                if (xlsXAxis.IsMaximumCross() == true)
                {
                    xAxis.Crossing = double.MaxValue;
                    if (yAxis.MajorTickMark.TickMarkStyle == TickMarkStyle.InsideArea)
                    {
                        yAxis.MajorTickMark.TickMarkStyle = TickMarkStyle.OutsideArea;
                    }
                    else if (yAxis.MajorTickMark.TickMarkStyle == TickMarkStyle.OutsideArea)
                    {
                        yAxis.MajorTickMark.TickMarkStyle = TickMarkStyle.InsideArea;
                    }
                }
            }
            #endregion AXES_CROSS_AT_MAXIMUM_VALUE
            #region CATEGORY_AXIS

            // One parser instance is reused for the category range, every series range and every
            // series name.
            EasyXLS.Formula formula = new EasyXLS.Formula();
            // Categories are copied from the referenced cells into values; it stays empty when the
            // chart has no category range, which later selects DataBindY instead of DataBindXY.
            string categoriesFormula = excelChart.easy_getCategoryXAxisLabels();
            object[] values = new object[] { };
            // xlsTable is replaced by each sheet read below and the last one is passed on to
            // GetSeriesName.
            ExcelTable xlsTable = new ExcelTable();
            int noOfRowsForCategoryAxis = 0;

            if (categoriesFormula != "")
            {
                string sheetNameForCategories = "";
                // The sheet name is taken between the first '=' and the first '!' with quotes
                // removed, as in GetSeriesName.
                int indexFirstSheetName = categoriesFormula.IndexOf("=") + 1;
                int indexSecondSheetName = categoriesFormula.IndexOf("!");
                sheetNameForCategories = categoriesFormula.Substring(indexFirstSheetName, indexSecondSheetName - indexFirstSheetName);
                if (sheetNameForCategories.Contains("'"))
                    sheetNameForCategories = sheetNameForCategories.Replace("'", "");

                ExcelWorksheet xlsWorksheet = (ExcelWorksheet)excelDoc.easy_getSheet(sheetNameForCategories);
                xlsTable = xlsWorksheet.easy_getExcelTable();

                if (categoriesFormula.StartsWith("="))
                    categoriesFormula = categoriesFormula.Remove(0, 1);
                // get3DRangeElements splits the range; elements 1 to 4 are parsed as first column,
                // first row, last column and last row.
                object[] categories = formula.get3DRangeElements(categoriesFormula);

                int minCol = int.Parse(categories[1].ToString());
                int minRow = int.Parse(categories[2].ToString());
                int maxCol = int.Parse(categories[3].ToString());
                int maxCategoryRow = int.Parse(categories[4].ToString());

                // The cell count is width times height, for example B2:B6 gives 1 × 5 = 5
                // categories; cells are read row by row, left to right.
                noOfRowsForCategoryAxis = (maxCol - minCol + 1) * (maxCategoryRow - minRow + 1);
                values = new object[noOfRowsForCategoryAxis];

                int k = 0;
                for (int j = minRow; j <= maxCategoryRow; j++)
                {
                    for (int i = minCol; i <= maxCol; i++)
                    {
                        // Scatter codes 40 to 44 need numeric X values; a cell that does not parse
                        // as an integer, a decimal such as 1.5 included, becomes 0.
                        if (chartType >= InteropObjects.xlChartType.xlXYScatter && chartType <= InteropObjects.xlChartType.xlXYScatterSmoothNoMarkers)
                        {
                            int xValue = 0;
                            int.TryParse(xlsTable.easy_getCellAt(j, i).getValue(), out xValue);
                            values[k++] = xValue;
                        }
                        else
                        {
                            values[k++] = xlsTable.easy_getCellAt(j, i).getValue();
                        }
                    }
                }
            }
            else
            {
                // Without categories every point gets its own axis label.
                xAxis.Interval = 1;
            }

            // xAxis.LabelStyle.Format has a date format like "dd/MM/yyyy"
            if (xAxis.LabelStyle.Format.Contains("/"))
            {
                // Convert Dates to OLE Automation DateTimes
                double minDateValue = double.MaxValue;
                // Each category is parsed with DateTime.Parse under the current culture and
                // replaced by its OLE Automation number, and the smallest becomes the axis
                // minimum; a category that is not a date makes Parse throw.
                for (int i = 0; i < values.Count(); i++)
                {
                    DateTime vDate = DateTime.Parse(values[i].ToString());
                    double vOADate = vDate.ToOADate();
                    values[i] = vOADate;
                    if (minDateValue > vOADate)
                        minDateValue = vOADate;
                }
                // Charting engine Will understand as DateTime.OADate() ... dates
                xAxis.Minimum = minDateValue;
            }
            #endregion CATEGORY_AXIS

            #region Series properties
            ExcelChartLegend excelLegend = excelChart.easy_getLegend();

            // Custom slice colors for pie-type charts, filled from index 0 by the palette loops
            // below; it has room for 100 slices.
            Color[] myChartColors = new Color[100];

            // One value array per workbook series, indexed by the workbook series index rather
            // than by loop order.
            double[][] yValues = new double[excelChart.SeriesCount()][];

            // These track the longest series, the largest single value and the point index holding
            // it, for the automatic Y scale.
            int maxNumberOfRowsInYValues = 0;
            double maxRowValue = 0.0;
            int maxRow = 0;
            // Stock and bubble data are kept here by series index instead of being added as web
            // series inside the loop.
            System.Array[] volumeData = new System.Array[excelChart.SeriesCount()];
            if (IsStockChart(chartType))
            {
                maxRowValue = 0.0;
            }

            // For these types the loop runs from the last workbook series to the first.
            bool changedXValues = false; // hack for bar charts
            if (IsClusteredBarChart(chartType) || chartType == InteropObjects.xlChartType.xl3DLine ||
                    Is3DColumnChart(chartType) || chartType == InteropObjects.xlChartType.xl3DArea)
            {
                changedXValues = true;
            }

            int index = excelChart.SeriesCount() - 1; // to iterate from top to bottom

            for (int ii = 0; ii < excelChart.SeriesCount(); ii++)
            {
                // i is the workbook series index; for a reversed type with 3 series, ii = 0, 1, 2
                // reads i = 2, 1, 0.
                int i = ii;
                if (changedXValues) // to iterate from top to bottom
                    i = index - ii;

                ExcelSeries xlSeries = excelChart.easy_getSeriesAt(i);
                Series serie = new Series(xlSeries.getName());
                // Every series gets the same web type, mapped from the chart's single chart type.
                serie.ChartType = getChartType(chartType);

                if (xAxis.LabelStyle.Format.Contains("/"))
                {
                    serie.XValueType = ChartValueType.Date;
                }

                double[] yData = new double[] { };

                string yFormula = xlSeries.getValues();
                if (yFormula == "={1}") // if value is ={1}
                {
                    // The name then goes through the same sheet and range parsing below, so it has
                    // to be a sheet reference.
                    yFormula = xlSeries.getName(); // then take the name of series (may contain formula)
                }

                if (yFormula != "")
                {
                    string yFormulaSheetName = "";
                    int indexFirstyFormula = yFormula.IndexOf("=") + 1;
                    int indexSecondyFormula = yFormula.IndexOf("!");
                    // Same sheet name extraction as for the categories.
                    yFormulaSheetName = yFormula.Substring(indexFirstyFormula, indexSecondyFormula - indexFirstyFormula);
                    if (yFormulaSheetName.Contains("'"))
                        yFormulaSheetName = yFormulaSheetName.Replace("'", "");
                    ExcelWorksheet yFormulaSheet = (ExcelWorksheet)excelDoc.easy_getSheet(yFormulaSheetName);
                    // Formulas on the source sheet are computed before reading, so formula cells
                    // have results for the fallback below.
                    yFormulaSheet.easy_computeFormulas(excelDoc, true);
                    xlsTable = yFormulaSheet.easy_getExcelTable();

                    if (yFormula.StartsWith("="))
                        yFormula = yFormula.Remove(0, 1);
                    object[] yFormulaRange = formula.get3DRangeElements(yFormula);
                    int yMinCol = int.Parse(yFormulaRange[1].ToString());
                    int yMinRow = int.Parse(yFormulaRange[2].ToString());
                    int yMaxCol = int.Parse(yFormulaRange[3].ToString());
                    int yMaxRow = int.Parse(yFormulaRange[4].ToString());

                    // The array is at least as long as the category list, so a shorter value range
                    // is padded with zeros, which later become empty points.
                    int noOfRowsForYValues = (yMaxCol - yMinCol + 1) * (yMaxRow - yMinRow + 1);
                    if (noOfRowsForYValues < noOfRowsForCategoryAxis)
                        yData = new double[noOfRowsForCategoryAxis];
                    else yData = new double[noOfRowsForYValues];

                    int k = 0;
                    for (int j = yMinRow; j <= yMaxRow; j++)
                    {
                        for (int kk = yMinCol; kk <= yMaxCol; kk++)
                        {
                            double yValue = 0.0;
                            // A cell value that does not parse as a double falls back to the
                            // formula result; if that fails too, the value stays 0.
                            if (double.TryParse(xlsTable.easy_getCellAt(j, kk).getValue(), out yValue) == false)
                            {
                                double.TryParse(xlsTable.easy_getCellAt(j, kk).getFormulaResultValue(), out yValue);
                            }
                            yData[k++] = yValue;
                        }
                    }
                }

                yValues[i] = yData;
                if (maxNumberOfRowsInYValues < yValues[i].Count())
                    maxNumberOfRowsInYValues = yValues[i].Count();

                // Automatic Y scaling skips 100 percent stacked and bar types; it keeps the
                // largest value seen and does its work on the last pass.
                if (!Is100Stacked(chartType) && !IsBarChart(chartType))
                {
                    if (maxRowValue < getMaxValueFrom(yValues[i]))
                    {
                        maxRowValue = getMaxValueFrom(yValues[i]);
                        maxRow = getMaxValuePositionFrom(yValues[i]);
                    }
                    // Runs once, on the last pass, when every entry of yValues has been filled.
                    if (ii + 1 == excelChart.SeriesCount())
                    {
                        int yAxisInterval = 0;

                        if (xlsYAxis.IsAutomaticMajorUnit())
                        {
                            // For stacked column, stacked line and stacked area types the peak is
                            // the stack height at the point holding the largest single value, the
                            // sum of all series at index maxRow.
                            if (IsColumnStackedChart(chartType) || chartType == InteropObjects.xlChartType.xlLineStacked ||
                                chartType == InteropObjects.xlChartType.xlLineMarkersStacked || chartType == InteropObjects.xlChartType.xlAreaStacked ||
                                chartType == InteropObjects.xlChartType.xl3DAreaStacked)
                            {
                                maxRowValue = 0.0;
                                for (int j = 0; j < excelChart.SeriesCount(); j++)
                                {
                                    maxRowValue += yValues[j][maxRow];
                                }
                            }

                            // The raw interval is the peak divided by the number of 30-pixel label
                            // slots, truncated to an integer.
                            double height = excelChart.getHeight();
                            int noOfPartsOnY = (int)(Math.Floor((height / AXIS_LABEL_SPACE_PX)));
                            yAxisInterval = (int)maxRowValue / noOfPartsOnY; // comes automatically
                            int intervalDigits = yAxisInterval;
                            int leadingDigit = 0;
                            int mulPow = 1;
                            // The loop leaves leadingDigit as the most significant digit and
                            // mulPow as ten to the number of digits; dividing by 10 gives that
                            // digit's place value.
                            while (intervalDigits > 0)
                            {
                                mulPow *= 10;
                                leadingDigit = intervalDigits % 10;
                                intervalDigits /= 10;
                            }
                            mulPow /= 10;
                            // Example: peak 1730 on a 300-pixel chart gives 10 slots, raw 173,
                            // leading digit 1 and place value 100; 1 is below 2, so the interval
                            // is 200. Leading digits 2 to 4 give 5 times the place value, and 5 to
                            // 9 give the next power of ten, so 700 becomes 1000.
                            for (int j = 0; j < 3; j++)
                            {
                                if (leadingDigit >= 5)
                                {
                                    yAxisInterval = automaticInterval[0] * mulPow * 10; break;
                                }
                                if (leadingDigit < automaticInterval[j])
                                {
                                    yAxisInterval = automaticInterval[j] * mulPow; break;
                                }
                            }

                            yAxis.Interval = yAxisInterval;
                        }

                        // The automatic maximum is the peak when it is a whole multiple of the
                        // interval, otherwise the peak plus one interval: 1730 with interval 200
                        // gives 1930.
                        if (xlsYAxis.IsAutomaticMaximumValue())
                        {
                            if (maxRowValue % yAxis.Interval == 0)
                            {
                                yAxis.Maximum = maxRowValue;
                            }
                            else
                            {
                                yAxis.Maximum = maxRowValue + yAxis.Interval;
                            }
                        }
                        // A raw interval of 0, for example peak 8 over 10 slots, switches to unit
                        // steps from zero, and the maximum becomes the peak plus 1, here 9.
                        if (yAxisInterval == 0 && xlsYAxis.IsAutomaticMajorUnit())
                        {
                            yAxis.IsStartedFromZero = true;
                            yAxis.Minimum = 0;
                            yAxis.IntervalType = DateTimeIntervalType.Number;
                            yAxis.Interval = 1;
                            yAxis.MajorGrid.Interval = 1;
                            yAxis.MajorTickMark.Interval = 1;
                            yAxis.Maximum = maxRowValue + yAxis.Interval;
                        }
                    }
                }

                // The name is resolved after the data is read, using the table of the sheet just
                // read as the fallback table.
                string seriesName = serie.Name;
                if (seriesName != "")
                {
                    serie.Name = GetSeriesName(seriesName, excelDoc, formula, xlsTable, i);
                    // Pie and doughnut legends show category names instead of series names; see
                    // the #VALX legend text below.
                    if (!(IsDoughnutChart(chartType)) && !(IsPieChart(chartType)))
                    {
                        if (excelLegend.IsVisible() == true)
                        {
                            serie.LegendText = serie.Name;
                        }
                    }
                }

                // Series Fill Format
                EasyXLS.Drawings.Formatting.FillFormat seriesFillFormat = xlSeries.getFillFormat();
                EasyXLS.Drawings.Formatting.LineColorFormat seriesLineColorFormat = xlSeries.getLineColorFormat();
                // Both colors are resolved with the series index, so automatic formats take
                // palette entries in workbook series order.
                Color seriesBackColor = getObjectBackColor(seriesFillFormat, xlTheme, i);
                Color seriesLineColor = getObjectLineColor(seriesLineColorFormat, xlTheme, i);
                // Filled types (column, bar, 3D, area and filled radar) take the fill color; all
                // other types take the line color.
                if (IsColumnChart(chartType) || IsBarChart(chartType) || Is3DChart(chartType) || IsAreaChart(chartType) ||
                    chartType == InteropObjects.xlChartType.xlRadarFilled)
                {
                    if (seriesBackColor.IsEmpty == false)
                    {
                        serie.Color = seriesBackColor;
                    }
                }
                else
                {
                    if (seriesLineColor.IsEmpty == false)
                    {
                        serie.Color = seriesLineColor;
                    }
                }

                // Series Line Format
                EasyXLS.Drawings.Formatting.LineStyleFormat seriesLineStyle = xlSeries.getLineStyleFormat();
                serie.BorderDashStyle = getChartLineStyle(seriesLineStyle.getDashType());
                serie.BorderWidth = (int)Math.Ceiling(
                    getObjectWidth(seriesLineColorFormat, seriesLineStyle, "border"));
                // The border falls back to the fill color when the line color is empty.
                serie.BorderColor = (seriesLineColor.IsEmpty) ? seriesBackColor : seriesLineColor;

                if (IsCylinderChart(chartType))
                {
                    serie["DrawingStyle"] = "Cylinder";
                    serie.MarkerSize = 0;
                }

                // Line codes 20 to 25 and the two unfilled radar types prefer the fill color, fall
                // back to the line color, and use the 2.25 series default width, which rounds up
                // to 3 pixels.
                if ((chartType >= InteropObjects.xlChartType.xlLine && chartType < InteropObjects.xlChartType.xl3DLine)
                    || chartType == InteropObjects.xlChartType.xlRadar || chartType == InteropObjects.xlChartType.xlRadarMarkers)
                {
                    serie.BorderColor = (seriesBackColor.IsEmpty) ? seriesLineColor : seriesBackColor;
                    serie.Color = (seriesBackColor.IsEmpty) ? seriesLineColor : seriesBackColor;
                    serie.BorderWidth = (int)Math.Ceiling(getObjectWidth(
                        seriesLineColorFormat,
                        seriesLineStyle,
                        "series"));
                }


                // Stacked line and unfilled radar series get a transparent body, so their look
                // comes from the border color set above.
                switch (chartType)
                {
                    case InteropObjects.xlChartType.xlLineStacked:
                    case InteropObjects.xlChartType.xlLineStacked100:
                    case InteropObjects.xlChartType.xlLineMarkersStacked:
                    case InteropObjects.xlChartType.xlLineMarkersStacked100:
                    case InteropObjects.xlChartType.xlRadar:
                    case InteropObjects.xlChartType.xlRadarMarkers:
                        serie.Color = Color.Transparent;
                        break;
                    default:
                        break;
                }

                if (chartType == InteropObjects.xlChartType.xlRadarMarkers)
                {
                    serie.MarkerColor = seriesLineColor;
                }

                // In 2D the workbook gap sets PointWidth; with 3D enabled a fixed gap of 210 is
                // used, which gives 0.5.
                if (!webChartArea3DStyle.Enable3D)
                {
                    serie["PointWidth"] = getPointWidthByGap(excelChart.easy_getSeriesGap()).ToString();
                }
                else
                {
                    serie["PointWidth"] = getPointWidthByGap(210).ToString();
                }

                // for Pie Charts for colored slices and bar charts
                if (IsPieChart(chartType) || IsDoughnutChart(chartType))
                {
                    // A placeholder title "Chart Title" or an empty title is replaced by the
                    // series name; after the first replacement the title no longer matches, so
                    // later series leave it alone.
                    string currentTitle = webChart.Titles[0].Text;
                    if (currentTitle == "Chart Title" || currentTitle == "")
                    {
                        webChart.Titles[0].Text = serie.Name;
                    }

                    int firstSliceAngle = excelChart.getFirstSliceAngle();
                    // The workbook first slice angle is offset by 270, so 30 gives a PieStartAngle
                    // of 300.
                    int sliceAngle = 270 + firstSliceAngle;
                    serie["PieStartAngle"] = sliceAngle.ToString();

                    // Without category values the legend keeps its default text; otherwise each
                    // slice is labelled with its category through #VALX.
                    if ((IsDoughnutChart(chartType) || IsPieChart(chartType)) && values.Count() == 0)
                    {
                    }
                    else
                    {
                        serie.LegendText = "#VALX";
                    }

                    // Series with data labels show them outside the slices; without labels, pie
                    // labels are turned off.
                    if (xlSeries.getDataLabels() != null) // there is data label
                    {
                        serie.Label = getDataLabelStyle(xlSeries.getDataLabels());
                        serie["PieLabelStyle"] = "outside";
                    }
                    else
                    {
                        serie["PieLabelStyle"] = "Disabled";
                    }
                }


                // Applies to every chart type, pies included, using the same label format.
                if (xlSeries.getDataLabels() != null) // there is data label
                {
                    serie.Label = getDataLabelStyle(xlSeries.getDataLabels());
                }

                // Marker settings are applied only to the remaining types such as lines, scatter,
                // radar and stock.
                if (!IsAreaChart(chartType) && !IsPieChart(chartType) && !IsBarChart(chartType) && !IsColumnChart(chartType) &&
                    !IsBubbleChart(chartType) && chartType != InteropObjects.xlChartType.xl3DLine && !IsSurfaceChart(chartType))
                {
                    EasyXLS.Drawings.Formatting.FillFormat markerFillFormat = xlSeries.getMarkerFillFormat();
                    EasyXLS.Drawings.Formatting.LineColorFormat markerLineColorFormat = xlSeries.getMarkerLineColorFormat();
                    EasyXLS.Drawings.Formatting.LineStyleFormat markerLineStyleFormat = xlSeries.getMarkerLineStyleFormat();
                    // Marker fill starts from the series line color; automatic and solid fills
                    // take the fill format's color, and no fill gives Color.Empty.
                    Color markerBackColor = seriesLineColor;

                    if (markerFillFormat.IsAutomatic())
                        markerBackColor = getObjectBackColor(markerFillFormat, xlTheme, i);
                    else if (markerFillFormat.IsNoFill())
                        markerBackColor = Color.Empty;
                    else if (markerFillFormat.IsSolidFill())
                        markerBackColor = getObjectBackColor(markerFillFormat, xlTheme, i);
                    serie.MarkerColor = markerBackColor;

                    Color markerLineColor = seriesLineColor;
                    // An automatic marker border is taken from the marker fill format, so it
                    // matches the marker fill.
                    if (markerLineColorFormat.IsAutomatic())
                        markerLineColor = getObjectBackColor(markerFillFormat, xlTheme, i);
                    else if (markerLineColorFormat.IsNoLine())
                        markerLineColor = Color.Empty;
                    else if (markerLineColorFormat.IsSolidLine())
                        markerLineColor = getObjectLineColor(markerLineColorFormat, xlTheme, i);
                    serie.MarkerBorderColor = markerLineColor;

                    serie.MarkerBorderWidth = (int)(Math.Ceiling(getObjectWidth(
                            markerLineColorFormat,
                            markerLineStyleFormat,
                            "markers")));

                    // A marker type of -1 gets a size-10 diamond; other codes go through
                    // getSeriesMarker and use the workbook marker size.
                    if (xlSeries.getMarkerType() == -1)
                    {
                        serie.MarkerStyle = MarkerStyle.Diamond;
                        serie.MarkerSize = 10;
                    }
                    else
                    {
                        serie.MarkerStyle = getSeriesMarker(xlSeries.getMarkerType());
                        serie.MarkerSize = xlSeries.getMarkerSize();
                    }
                }

                // Ordinary types bind their data and are added here; stock and bubble values are
                // only stored in volumeData and built into one combined series after the loop.
                if (!IsStockChart(chartType) && !IsBubbleChart(chartType))
                {
                    if (values.Count() > 0)
                    {
                        serie.Points.DataBindXY(values, "bu", yData, "cu");
                    }
                    else
                    {
                        // Without categories the points get only Y values and the X axis numbers
                        // them.
                        serie.Points.DataBindY(new IEnumerable[] { yData });
                    }

                    webChart.Series.Add(serie);
                }
                else
                {
                    volumeData[i] = yData;
                }

                // Zero values become empty points, so zeros padded onto shorter ranges are hidden
                // too; stock and bubble series have no points at this stage.
                foreach (DataPoint point in serie.Points)
                {
                    if (point.YValues[0] == 0.0)
                        point.IsEmpty = true;
                }

                // series props:
                serie.EmptyPointStyle.Color = serie.Color;
                serie.EmptyPointStyle.BorderWidth = serie.BorderWidth;
                serie.EmptyPointStyle.BorderDashStyle = serie.BorderDashStyle;

                // Pie-of-pie and bar-of-pie build a custom palette and a supplemental chart from
                // the first web series.
                if (chartType == InteropObjects.xlChartType.xlBarOfPie || chartType == InteropObjects.xlChartType.xlPieOfPie)
                {
                    int noOfSeriesPointsForPie = webChart.Series[0].Points.Count;
                    int k = 0;
                    double tint = -0.10;
                    for (int j = 0; j < noOfSeriesPointsForPie; j++)
                    {
                        // Six theme slots (4 to 9) per round, each round adding 0.2 tint from
                        // -0.1: slice 0 gets ThemeColor(4, -0.1), slice 5 ThemeColor(9, -0.1),
                        // slice 6 ThemeColor(4, 0.1).
                        if (k > 5)
                        {
                            tint += 0.2;
                            k = 0;
                        }
                        EasyXLS.Themes.ThemeColor themeColor = new EasyXLS.Themes.ThemeColor(4 + k, tint);
                        myChartColors[j] = themeColor.getColorForTheme(xlTheme);
                        k++;
                    }
                    webChart.Palette = ChartColorPalette.None;
                    webChart.PaletteCustomColors = myChartColors;

                    System.Web.UI.DataVisualization.Charting.Utilities.PieCollectedDataHelper PieCollector = new System.Web.UI.DataVisualization.Charting.Utilities.PieCollectedDataHelper(webChart);
                    if (chartType == InteropObjects.xlChartType.xlBarOfPie)
                    {
                        // Bar-of-pie shows the collected slices as a stacked chart instead of a
                        // second pie.
                        PieCollector.UseStackedChart = true;
                    }

                    string CollectedType = "position";
                    // Unknown split types fall back to "position".
                    switch (excelChart.getSplitType())
                    {
                        case InteropObjects.xlSplitType.xlSplitByPercentValue: CollectedType = "percentage"; break;
                        case InteropObjects.xlSplitType.xlSplitByPosition: CollectedType = "position"; break;
                        case InteropObjects.xlSplitType.xlSplitByValue: CollectedType = "value"; break;
                        default: CollectedType = "position"; break;
                    }

                    // The split count defaults to a third of the slices rounded up, so 7 slices
                    // give 3; a workbook split position other than 1.0 replaces it.
                    double noOfWedgesSecondChart = Math.Ceiling(noOfSeriesPointsForPie / 3.0);
                    noOfWedgesSecondChart = (excelChart.getSplitPosition() != 1.0) ? excelChart.getSplitPosition() : noOfWedgesSecondChart;
                    PieCollector.CollectedType = CollectedType;
                    PieCollector.CollectedValue = noOfWedgesSecondChart;
                    PieCollector.ShowCollectedDataAsOneSlice = true;
                    float secondPosition = 0.7f;
                    PieCollector.SupplementedAreaSizeRatio = secondPosition;
                    // The main pie takes the rectangle starting at 2, 2 with width 68 and height
                    // 100 of the chart, and the supplemental area is sized at 0.7 of it.
                    PieCollector.ChartAreaPosition = new RectangleF(2, 2, 68, 100);
                    PieCollector.ShowSmallSegmentsAsSupplementalPie(serie.Name);
                    PieCollector.supplementalSeries["BarLabelStyle"] = "Center";
                }

                if (IsExplodedChart(chartType))
                {
                    // Every point of the series is marked Exploded, not only the first slice.
                    for (int j = 0; j < serie.Points.Count; j++)
                    {
                        serie.Points[j]["Exploded"] = "true";
                    }
                }
            }

            if (IsBubbleChart(chartType))
            {
                // Bubble charts use only the first workbook series: its values serve as both the Y
                // values and the bubble sizes.
                double[][] yPointValues = new double[][] { yValues[0], yValues[0] };

                webChart.ChartAreas[0].Area3DStyle.Enable3D = true;

                ExcelSeries xlSeries = excelChart.easy_getSeriesAt(0);
                EasyXLS.Drawings.Formatting.FillFormat seriesFillFormat = xlSeries.getFillFormat();

                // The bubble series name is resolved like any other series name and used as the
                // key for every property below.
                string serieName = GetSeriesName(xlSeries.getName(), excelDoc, formula, xlsTable, 0);
                webChart.Series.Add(serieName);
                webChart.Series[serieName].ChartType = SeriesChartType.Bubble;
                webChart.Series[serieName].Color = getObjectBackColor(seriesFillFormat, xlTheme, 0);
                webChart.Series[serieName].MarkerStyle = MarkerStyle.Circle;
                webChart.Series[serieName]["BubbleMaxSize"] = "15";
                webChart.Series[serieName].IsValueShownAsLabel = true;
                webChart.Series[serieName]["BubbleUseSizeForLabel"] = "true";
                // Bubble scale limits come from the smallest and largest value of that first
                // series.
                webChart.Series[serieName]["BubbleScaleMin"] = FindMinimumScale(yValues[0]).ToString();
                webChart.Series[serieName]["BubbleScaleMax"] = FindMaximumScale(yValues[0]).ToString();

                if (values.Count() > 0)
                    webChart.Series[serieName].Points.DataBindXY(values, yPointValues);
                else
                    webChart.Series[serieName].Points.DataBindY(yPointValues);

                // 3D is switched off again after binding, and the X axis crosses at 0 with plain
                // number steps.
                webChart.ChartAreas[0].Area3DStyle.Enable3D = false;
                webChart.ChartAreas[0].AxisX.Crossing = 0.0;
                webChart.ChartAreas[0].AxisX.IntervalType = DateTimeIntervalType.Number;
            }

            if (IsStockChart(chartType))
            {
                webChart.Series.Add("Stock");
                webChart.Series["Stock"].ChartType = SeriesChartType.Stock;
                // A zero-filled array sized like the first series; volume stock types replace it
                // with the volume series.
                Array volumeSeriesData = new double[volumeData[0].Length];

                // Volume types read volume from workbook series 0 and shift the price series by
                // one; types without an open series shift back by one. For xlStockHLC point[1..3]
                // take series 0, 1 and 2 and point[0] stays zeros; for xlStockOHLC point[0..3]
                // take series 0 to 3.
                int seriesOffset = 0;
                if (chartType == InteropObjects.xlChartType.xlStockVHLC || chartType == InteropObjects.xlChartType.xlStockVOHLC)
                {
                    volumeSeriesData = volumeData[0];
                    seriesOffset = 1;
                }
                int openDataMinus = 0;
                if (chartType == InteropObjects.xlChartType.xlStockHLC || chartType == InteropObjects.xlChartType.xlStockVHLC)
                {
                    openDataMinus = -1;
                }

                int channelCount = 4;

                Array[] point = new Array[channelCount];
                point[0] = new double[volumeData[0].Length];
                if (chartType == InteropObjects.xlChartType.xlStockOHLC || chartType == InteropObjects.xlChartType.xlStockVOHLC)
                {
                    point[0] = volumeData[seriesOffset + openDataMinus];
                }
                point[1] = volumeData[1 + seriesOffset + openDataMinus];
                point[2] = volumeData[2 + seriesOffset + openDataMinus];
                point[3] = volumeData[3 + seriesOffset + openDataMinus];

                // For Candle Stick Min Will be Low Or Min
                // For Candle Stick Max Will be High Or Max
                // So - Swap...
                Array temp = point[0];
                // After the swap an OHLC chart holds series 2, 1, 0, 3 in channels 0 to 3, and an
                // HLC chart holds series 1, 0, zeros, 2.
                point[0] = point[2];
                point[2] = temp;

                if (chartType == InteropObjects.xlChartType.xlStockHLC)
                {
                    // The HLC style comes from the third workbook series: a triangle marker draws
                    // triangle marks, any other marker draws lines, and its marker size sets the
                    // point width.
                    ExcelSeries xlBackSeries = excelChart.easy_getSeriesAt(2);
                    webChart.Series["Stock"]["ShowOpenClose"] = "Close";
                    webChart.Series["Stock"]["OpenCloseStyle"] = (getSeriesMarker(xlBackSeries.getMarkerType()) == MarkerStyle.Triangle) ? "Triangle" : "Line";
                    webChart.Series["Stock"]["PixelPointWidth"] = xlBackSeries.getMarkerSize().ToString();
                    webChart.Series["Stock"]["PointWidth"] = xlBackSeries.getMarkerSize().ToString();
                    webChart.Series["Stock"].Color = getObjectBackColor(xlBackSeries.getFillFormat(), xlTheme, 2);
                }

                if (values.Count() > 0)
                    webChart.Series["Stock"].Points.DataBindXY(values, point);
                else
                    webChart.Series["Stock"].Points.DataBindY(point);

                if (chartType == InteropObjects.xlChartType.xlStockOHLC)
                {
                    // Candlestick coloring for OHLC comes from the second workbook series' fill.
                    ExcelSeries xlBackSeries = excelChart.easy_getSeriesAt(1);
                    webChart.Series["Stock"]["ShowOpenClose"] = "Both";
                    webChart.Series["Stock"]["OpenCloseStyle"] = "CandleStick";
                    webChart.Series["Stock"].Color = getObjectBackColor(xlBackSeries.getFillFormat(), xlTheme, 1);
                }

                ExcelSeries xlSeries = excelChart.easy_getSeriesAt(0);
                // Volume types plot prices on the secondary Y axis and add a column series named
                // Volume from workbook series 0, drawn at alpha 100 of its palette color.
                if (chartType == InteropObjects.xlChartType.xlStockVHLC)
                {
                    webChart.Series["Stock"]["ShowOpenClose"] = "Close";
                    webChart.Series["Stock"].YAxisType = AxisType.Secondary;
                    webChart.ChartAreas[0].AxisY2.MajorGrid.Enabled = false;
                    webChart.Series["Stock"].Color = getObjectBackColor(xlSeries.getFillFormat(), xlTheme, 1);

                    webChart.Series.Add("Volume");
                    webChart.Series["Volume"].ChartType = SeriesChartType.Column;
                    webChart.Series["Volume"].Points.DataBindY(new IEnumerable[] { volumeSeriesData });
                    Color color = getObjectBackColor(xlSeries.getFillFormat(), xlTheme, 0);
                    webChart.Series["Volume"].Color = Color.FromArgb(100, color.R, color.G, color.B);
                }

                if (chartType == InteropObjects.xlChartType.xlStockVOHLC)
                {
                    webChart.Series["Stock"]["ShowOpenClose"] = "Both";
                    webChart.Series["Stock"]["OpenCloseStyle"] = "CandleStick";
                    webChart.Series["Stock"].YAxisType = AxisType.Secondary;
                    webChart.ChartAreas[0].AxisY2.MajorGrid.Enabled = false;
                    webChart.Series["Stock"].Color = getObjectBackColor(xlSeries.getFillFormat(), xlTheme, 1);

                    webChart.Series.Add("Volume");
                    webChart.Series["Volume"].ChartType = SeriesChartType.Column;
                    webChart.Series["Volume"].Points.DataBindY(new IEnumerable[] { volumeSeriesData });
                    Color color = getObjectBackColor(xlSeries.getFillFormat(), xlTheme, 0);
                    webChart.Series["Volume"].Color = Color.FromArgb(100, color.R, color.G, color.B);
                }
            }

            // Surface types are redrawn as line bands: every point value is pooled, and for each
            // band one Y interval tall a Line series holds, per category, the sum of the values
            // falling inside that band.
            if (IsSurfaceChart(chartType))
            {
                // Sized from the series count times the first series' point count.
                double[] yAxisValues = new double[webChart.Series.Count * webChart.Series[0].Points.Count];
                double[] xAxisValues = new double[webChart.Series.Count * webChart.Series[0].Points.Count];

                int sum = 0;

                foreach (Series serie in webChart.Series)
                {
                    for (int i = 0; i < serie.Points.Count; i++)
                    {
                        yAxisValues[sum] = serie.Points[i].YValues[0];
                        // Category values must parse as doubles here, since double.Parse is used.
                        xAxisValues[sum] = double.Parse(values[i].ToString());
                        sum++;
                    }
                }
                double maximumSerieValue = FindMaximumScale(yAxisValues);
                double ychartAxisInterval = webChartArea.AxisY.Interval;
                // interval can't be zero
                if (ychartAxisInterval == 0.0) ychartAxisInterval = 100.0;
                // The band count is the maximum divided by the interval, rounded up: maximum 250
                // with interval 100 gives 3 bands, created from "200 - 300" down to "0 - 100".
                double doubleNoOfSeries = Math.Ceiling(maximumSerieValue / ychartAxisInterval);
                int NoOfSeries = (int)doubleNoOfSeries;

                // All existing series are removed before the bands are added.
                while (webChart.Series.Count > 0)
                {
                    webChart.Series.RemoveAt(0);
                }
                for (int k = NoOfSeries; k > 0; k--)
                {
                    string limits = ((k - 1) * ychartAxisInterval) + " - " + (k * ychartAxisInterval);
                    Series s = new Series(limits);
                    s.ChartType = SeriesChartType.Line;

                    for (int i = 0; i < values.Count(); i++)
                    {
                        double valuesSum = 0;
                        int valuesCount = 0;
                        for (int j = 0; j < yAxisValues.Count(); j++)
                        {
                            // A value belongs to a band when it lies at or above the lower limit
                            // and below the upper limit, and its category matches.
                            if ((((k - 1) * ychartAxisInterval) <= yAxisValues[j]) && (yAxisValues[j] < (k * ychartAxisInterval)) && xAxisValues[j] == double.Parse(values[i].ToString()))
                            {
                                valuesSum += yAxisValues[j];
                                valuesCount++;
                            }
                        }
                        // Categories whose band sum is zero get no point in that band.
                        if (valuesSum != 0.0)
                        {
                            s.Points.AddXY(values[i], new object[] { valuesSum });
                        }
                    }
                    webChart.Series.Add(s);
                }
            }

            // For types other than bars, columns and 100 percent stacked charts, an automatic unit
            // is replaced by 10 when the largest per-point total across series is under 100,
            // overriding the interval computed in the loop.
            if (!Is100Stacked(chartType) && !IsBarChart(chartType) && !IsColumnChart(chartType))
            {
                double[] sumYAxisValues = new double[maxNumberOfRowsInYValues];
                for (int i = 0; i < maxNumberOfRowsInYValues; i++)
                {
                    for (int j = 0; j < excelChart.SeriesCount(); j++)
                    {
                        sumYAxisValues[i] += yValues[j][i];
                    }
                }
                double maxSumYAxis = getMaxValueFrom(sumYAxisValues);
                if (xlsYAxis.IsAutomaticMajorUnit())
                {
                    if (maxSumYAxis < 100)
                        yAxis.Interval = 10;
                }
            }

            // 100 percent stacked line and column charts always step by 10, whatever the workbook
            // unit.
            if (Is100StackedLineChart(chartType) || Is100StackedColumnChart(chartType))
            {
                yAxis.Interval = 10;
            }

            if (IsPieChart(chartType) || IsDoughnutChart(chartType))
            {
                // Same palette rule as for pie-of-pie, applied to every pie and doughnut after the
                // loop.
                int noOfSeriesPointsForPie = webChart.Series[0].Points.Count;
                int k = 0;
                double tint = -0.10;
                for (int j = 0; j < noOfSeriesPointsForPie; j++)
                {
                    if (k > 5)
                    {
                        tint += 0.2;
                        k = 0;
                    }
                    EasyXLS.Themes.ThemeColor themeColor = new EasyXLS.Themes.ThemeColor(4 + k, tint);
                    myChartColors[j] = themeColor.getColorForTheme(xlTheme);
                    k++;
                }
                webChart.Palette = ChartColorPalette.None;
                webChart.PaletteCustomColors = myChartColors;
            }

            // The legend is built only when the workbook legend is visible.
            if (excelLegend.IsVisible())
            {
                Legend webLegend = new Legend();

                // Set the order of the legend items based on chart type
                if (IsChartToReverseLegend(chartType))
                    webLegend.LegendItemOrder = LegendItemOrder.ReversedSeriesOrder;
                else
                    webLegend.LegendItemOrder = LegendItemOrder.SameAsSeriesOrder;
                // Legend

                //set the background color
                EasyXLS.Drawings.Formatting.FillFormat legendFillFormat = excelLegend.getFillFormat();

                //set the font
                EasyXLS.Drawings.Formatting.FontFormat legendFontFormat = excelLegend.getFontFormat();
                // The legend font keeps bold, italic, strikeout and underline, unlike the axis
                // fonts, which carry only face and size.
                FontStyle legendFontStyle = getFontStyle(legendFontFormat);

                webLegend.Font = new Font(getObjectFontName(legendFontFormat, xlTheme), legendFontFormat.getFontSize(), legendFontStyle);
                webLegend.ForeColor = getObjectForegroundColor(legendFontFormat, xlTheme);
                webLegend.BackColor = getObjectBackColor(legendFillFormat, xlTheme, -1);
                // A legend without a direct background color takes the chart background.
                if (legendFillFormat.getBackground().IsEmpty)
                    webLegend.BackColor = webChart.BackColor;

                //set the border
                EasyXLS.Drawings.Formatting.LineColorFormat legendLineColorFormat = excelLegend.getLineColorFormat();
                EasyXLS.Drawings.Formatting.LineStyleFormat legendLineStyleFormat = excelLegend.getLineStyleFormat();

                webLegend.BorderColor = getObjectLineColor(legendLineColorFormat, xlTheme, -1);
                webLegend.BorderDashStyle = getChartLineStyle(legendLineStyleFormat.getDashType());
                // The "legend" key gives width 0 when none is stored, so such a legend has no
                // border.
                webLegend.BorderWidth = (int)Math.Ceiling(getObjectWidth(
                        legendLineColorFormat,
                        legendLineStyleFormat,
                        "legend"));

                //set it's position
                webLegend.Docking = getDocking(excelLegend.getPlacement());
                webLegend.Alignment = getAlignmentByPlacement(excelLegend.getPlacement());

                // Only the custom-docked placement docks the legend outside the chart area.
                if (excelLegend.getPlacement() == InteropObjects.xlLegendPosition.xlLegendPositionCustomDocked)
                    webLegend.IsDockedInsideChartArea = false;
                else webLegend.IsDockedInsideChartArea = true;

                webLegend.IsTextAutoFit = true;
                // Legend text auto-fit will not shrink fonts below 30 points, and the legend may
                // use up to the full chart size.
                webLegend.AutoFitMinFontSize = 30;
                webLegend.MaximumAutoSize = 100.0f;
                webChart.Legends.Add(webLegend);
            }
            #endregion

            #region Back color & Gradient
            // A gradient fill replaces every background set earlier: chart, plot area, title and
            // legend all take the first and last gradient stops and the same gradient style.
            if (excelChartArea.getFillFormat().IsGradientFill())
            {
                EasyXLS.Drawings.Formatting.GradientStop color1 = excelChartArea.getFillFormat().getGradientStopAt(0);
                EasyXLS.Drawings.Formatting.GradientStop color2 = excelChartArea.getFillFormat().getGradientStopAt(excelChartArea.getFillFormat().GradientStopCount() - 1);
                webChart.BackColor = System.Drawing.Color.Empty;
                // A stop holds either a theme color, resolved through the theme, or a plain Color;
                // the type of the first stop decides how both stops are read.
                if (color1.Color is EasyXLS.Themes.ThemeColor)
                {
                    EasyXLS.Themes.ThemeColor color1Theme = (EasyXLS.Themes.ThemeColor)color1.Color;
                    EasyXLS.Themes.ThemeColor color2Theme = (EasyXLS.Themes.ThemeColor)color2.Color;
                    webChart.BackColor = color1Theme.getColorForTheme(xlTheme);
                    webChart.BackSecondaryColor = color2Theme.getColorForTheme(xlTheme);
                }
                else
                {
                    webChart.BackColor = (Color)color1.Color;
                    webChart.BackSecondaryColor = (Color)color2.Color;
                }
                webChartArea.BackColor = webChart.BackColor;
                webChartArea.BackSecondaryColor = webChart.BackSecondaryColor;

                webChart.Titles[0].BackColor = webChart.BackColor;
                webChart.Titles[0].BackSecondaryColor = webChart.BackSecondaryColor;

                if (webChart.Legends.Count > 0)
                {
                    webChart.Legends[0].BackColor = webChart.BackColor;
                    webChart.Legends[0].BackSecondaryColor = webChart.BackSecondaryColor;
                }

                // The workbook gradient direction value is mapped through getGradientStyle and
                // copied to the area, the title and the legend.
                webChart.BackGradientStyle = getGradientStyle(excelChartArea.getFillFormat().getGradientDirection());
                webChartArea.BackGradientStyle = webChart.BackGradientStyle;
                webChart.Titles[0].BackGradientStyle = webChart.BackGradientStyle;
                if (webChart.Legends.Count > 0)
                    webChart.Legends[0].BackGradientStyle = webChart.BackGradientStyle;
            }
            #endregion

            // The web chart takes the workbook chart's width and height; the automatic Y interval
            // above used the same height.
            webChart.Width = excelChart.getWidth();
            webChart.Height = excelChart.getHeight();

            // save the chart as PNG file
            string timeChart = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            // Files go to ~/EasyXLSChartFiles/ plus UserSession, named Chart, the index, an
            // underscore and the timestamp; the folder is created when it does not exist.
            DirectoryInfo directory = new DirectoryInfo(HttpContext.Current.Server.MapPath("~/EasyXLSChartFiles/" + UserSession));
            string pathDirectory = "";
            if (directory.Exists)
            {
                pathDirectory = directory.FullName + "/" + "Chart" + chartIndex + "_" + timeChart + @".png";
            }
            else
            {
                DirectoryInfo d = Directory.CreateDirectory(HttpContext.Current.Server.MapPath("~/EasyXLSChartFiles/" + UserSession));
                pathDirectory = d.FullName + "/" + "Chart" + chartIndex + "_" + timeChart + @".png";
            }

            // The PNG is written first; the Chart is returned too so the caller can read its Width
            // and Height.
            webChart.SaveImage(pathDirectory, ChartImageFormat.Png);
            pairChartNameFileTime = new KeyValuePair<Chart, string>(webChart, timeChart);

            return pairChartNameFileTime;
        }

        /// <summary>
        /// Function to get the DataTable with drawing objects found in a Worksheet for a specified area.
        /// </summary>
        /// <param name="document">An Excel document.</param>
        /// <param name="sheetNo">The worksheet number.</param>
        /// <param name="LeftCornerCellReference">The left corner for the search area.</param>
        /// <param name="RightCornerCellReference">The right corner for the search area.</param>
        /// <param name="isDashboard">A Boolean which tells if the desired chart is part of a dashboard.</param>
        /// <returns>The DataTable with drawing objects.</returns>
        public DataTable DrawCharts(ExcelDocument document, int sheetNo, string LeftCornerCellReference, string RightCornerCellReference, bool isDashboard)
        {
            // Each DataTable row is one worksheet row of drawings; columns PictureURL0,
            // PictureURL1 and so on hold the ChartData of that row's drawings from left to right.
            DataTable result = new DataTable();
            ExcelSheet objSheet = document.easy_getSheetAt(sheetNo);
            // Placeholder that is replaced when the sheet is a worksheet; chart sheets take the
            // final else branch.
            ExcelWorksheet xlWorksheet = new ExcelWorksheet();
            int chartCount = 0;

            if (objSheet is ExcelWorksheet)
            {
                xlWorksheet = (ExcelWorksheet)objSheet;
                var xlTable = xlWorksheet.easy_getExcelTable();
                chartCount = xlWorksheet.ChartCount();
                int imageCount = objSheet.ImageCount();

                #region Images Information

                // ----------------------- Images Information  -----------------------

                // IMAGES
                string[] availableImageNames = new string[imageCount];
                int[] sizeArrayH = new int[imageCount];
                int[] sizeArrayW = new int[imageCount];

                // Only embedded images without a file path are saved; for the others the name and
                // size slots keep their default values.
                for (int l = 0; l < imageCount; l++)
                {
                    EasyXLS.Drawings.ExcelImage objExcelImage = objSheet.easy_getImageAt(l);
                    string imagePath = objExcelImage.getImagePath();

                    if (imagePath == "")
                    {
                        // Embedded bytes are decoded, resized to the workbook width and height and
                        // written as PNG.
                        byte[] image = objExcelImage.getImageBytes();
                        ImageConverter converter = new ImageConverter();
                        System.Drawing.Image img = (System.Drawing.Image)converter.ConvertFrom(image);

                        int widthImage = objExcelImage.getWidth();
                        int heightImage = objExcelImage.getHeight();

                        Bitmap b = new Bitmap(img, widthImage, heightImage);

                        // The name is a millisecond timestamp; the image index in the file name
                        // keeps two images saved in the same millisecond apart.
                        availableImageNames[l] = DateTime.Now.ToString("yyyyMMddHHmmssfff");

                        string pathForImageDirectory = "";

                        DirectoryInfo directory = new DirectoryInfo(HttpContext.Current.Server.MapPath("~/EasyXLSImage/" + UserSession));
                        if (directory.Exists)
                        {
                            pathForImageDirectory = directory.FullName + "/Image" + l + "_" + availableImageNames[l] + ".png";
                        }
                        else
                        {
                            DirectoryInfo d = Directory.CreateDirectory(HttpContext.Current.Server.MapPath("~/EasyXLSImage/" + UserSession + "/"));
                            pathForImageDirectory = d.FullName + "/Image" + l + "_" + availableImageNames[l] + ".png";
                        }

                        b.Save(pathForImageDirectory, System.Drawing.Imaging.ImageFormat.Png);
                        // The bitmap and the decoded image are disposed once the file is written.
                        b.Dispose();
                        img.Dispose();
                        sizeArrayH[l] = objExcelImage.getHeight();
                        sizeArrayW[l] = objExcelImage.getWidth();
                    }
                }
                #endregion

                #region Find Chart Position

                // ----------------------- Find Chart Position  -----------------------
                Dictionary<int, int[]> chartsIndex_startCol_startRow = new Dictionary<int, int[]>();
                List<int> chartPosition = new List<int>();

                // get2DCellElements yields column then row for each corner, giving an inclusive
                // search area.
                int[] leftCornerCoordinate = EasyXLS.Util.FormulaParser.get2DCellElements(LeftCornerCellReference);
                int[] rightCornerCoordinate = EasyXLS.Util.FormulaParser.get2DCellElements(RightCornerCellReference);
                int minCol = leftCornerCoordinate[0];
                int minRow = leftCornerCoordinate[1];
                int maxCol = rightCornerCoordinate[0];
                int maxRow = rightCornerCoordinate[1];

                // testing the position of each chart
                for (int i = 0; i < chartCount; i++)
                {
                    // The third entry marks a drawing as chart (1) or image (0).
                    int isChart = 1;
                    ExcelChart objChart = xlWorksheet.easy_getChartAt(i);
                    int finalCol = 0;
                    int finalRow = 0;

                    int leftCornerCol = objChart.getLeftUpperCornerColumn();
                    int leftCornerRow = objChart.getLeftUpperCornerRow();

                    // Row and column objects are fetched only when they exist in the table;
                    // otherwise the default cell size is used.
                    var excelChartCol = xlTable.ColumnCount() > leftCornerCol ? xlTable.easy_getColumnAt(leftCornerCol) : null;
                    var excelChartRow = xlTable.RowCount() > leftCornerRow ? xlTable.easy_getRowAt(leftCornerRow) : null;
                    int cellHeight;
                    int cellWidth = 0;
                    if (excelChartRow != null)
                    {
                        cellHeight = excelChartRow.getHeight() != -1 ? excelChartRow.getHeight() : emptyCellHeight;
                    }
                    else cellHeight = emptyCellHeight;
                    if (excelChartCol != null)
                    {
                        cellWidth = excelChartCol.getWidth() != -1 ? excelChartCol.getWidth() : emptyCellWidth;
                    }
                    else cellWidth = emptyCellWidth;

                    // A drawing moves to the next cell when its offset covers more than half of
                    // the anchor cell: an offset of 40 in a 65-wide column is about 61.5 percent,
                    // so the column index goes up by one.
                    double offsetHor = objChart.getHorizontalOffset() * 100.0 / cellWidth;
                    double offsetVer = objChart.getVerticalOffset() * 100.0 / cellHeight;

                    if (offsetHor > 50) finalCol = leftCornerCol + 1; else finalCol = leftCornerCol;
                    if (offsetVer > 50) finalRow = leftCornerRow + 1; else finalRow = leftCornerRow;

                    // Drawings whose adjusted anchor lies outside the requested area are left out.
                    if (minCol <= finalCol && finalCol <= maxCol && minRow <= finalRow && finalRow <= maxRow)
                    {
                        chartsIndex_startCol_startRow[i] = new int[] { finalCol, finalRow, isChart };
                    }
                }

                // Images follow the same anchor rules; their keys continue after the charts, so
                // image i gets key chartCount + i.
                for (int i = 0; i < imageCount; i++)
                {
                    int isChart = 0;
                    EasyXLS.Drawings.ExcelImage objImage = xlWorksheet.easy_getImageAt(i);
                    int finalCol = 0;
                    int finalRow = 0;

                    int leftCornerCol = objImage.getLeftUpperCornerColumn();
                    int leftCornerRow = objImage.getLeftUpperCornerRow();

                    var excelChartCol = xlTable.ColumnCount() > leftCornerCol ? xlTable.easy_getColumnAt(leftCornerCol) : null;
                    var excelChartRow = xlTable.RowCount() > leftCornerRow ? xlTable.easy_getRowAt(leftCornerRow) : null;
                    int cellHeight;
                    int cellWidth = 0;
                    if (excelChartRow != null)
                    {
                        cellHeight = excelChartRow.getHeight() != -1 ? excelChartRow.getHeight() : emptyCellHeight;
                    }
                    else cellHeight = emptyCellHeight;
                    if (excelChartCol != null)
                    {
                        cellWidth = excelChartCol.getWidth() != -1 ? excelChartCol.getWidth() : emptyCellWidth;
                    }
                    else cellWidth = emptyCellWidth;

                    double offsetHor = objImage.getHorizontalOffset() * 100.0 / cellWidth;
                    double offsetVer = objImage.getVerticalOffset() * 100.0 / cellHeight;

                    if (offsetHor > 50) finalCol = leftCornerCol + 1; else finalCol = leftCornerCol;
                    if (offsetVer > 50) finalRow = leftCornerRow + 1; else finalRow = leftCornerRow;

                    if (minCol <= finalCol && finalCol <= maxCol && minRow <= finalRow && finalRow <= maxRow)
                    {
                        chartsIndex_startCol_startRow[chartCount + i] = new int[] { finalCol, finalRow, isChart };
                    }
                }
                #endregion

                #region Print
                // ----------------------- Print information -----------------------

                Dictionary<int, int[]> sortedChartsIndex_startCol_startRow = new Dictionary<int, int[]>();
                // Repeatedly takes the top-most, left-most remaining entry, so chartPosition lists
                // drawings in reading order while the sorted dictionary keeps each one's column
                // and row.
                while (chartsIndex_startCol_startRow.Count > 0)
                {
                    int minPos = GetTheMinimumPosition(chartsIndex_startCol_startRow);
                    chartPosition.Add(minPos);
                    sortedChartsIndex_startCol_startRow.Add(minPos, chartsIndex_startCol_startRow[minPos]);
                    chartsIndex_startCol_startRow.Remove(minPos);
                }

                int previousMinPos = -1;
                int columnIndex = 0;

                // One DataRow is reused while consecutive drawings share a worksheet row.
                DataRow objRow = result.NewRow();
                foreach (int minPos in chartPosition)
                {
                    KeyValuePair<Chart, string> chartsFromSheet = new KeyValuePair<Chart, string>();
                    Chart chartFromSheet = null;
                    // Keys below chartCount are charts and are rendered now; higher keys are
                    // images already saved above.
                    if (minPos < chartCount)
                    {
                        chartsFromSheet = getChartFromSheet(minPos, document, sheetNo, isDashboard);
                        chartFromSheet = chartsFromSheet.Key;
                    }

                    if (previousMinPos != -1)
                    {
                        // Same row as the previous drawing moves to the next column; a different
                        // row starts a new DataRow at column 0.
                        if (sortedChartsIndex_startCol_startRow[minPos][1] == sortedChartsIndex_startCol_startRow[previousMinPos][1])
                        {
                            columnIndex = columnIndex + 1;
                        }
                        else
                        {
                            objRow = result.NewRow();
                            columnIndex = 0;
                        }
                    }
                    // Columns are added on demand, so the table has as many columns as its widest
                    // row.
                    if (!result.Columns.Contains("PictureURL" + columnIndex))
                    {
                        result.Columns.Add("PictureURL" + columnIndex, typeof(ChartData));
                    }

                    ChartData chartInformation = null;

                    if (minPos < chartCount)
                    {
                        string timeChart = chartsFromSheet.Value;
                        // The relative URL has to match the file name built in getChartFromSheet:
                        // folder, chart index and the returned timestamp.
                        chartInformation = new ChartData("../EasyXLSChartFiles/" + UserSession + "/Chart" + minPos + "_" + timeChart + ".png",
                            sortedChartsIndex_startCol_startRow[minPos][1], sortedChartsIndex_startCol_startRow[minPos][0],
                            chartFromSheet.Width.Value, chartFromSheet.Height.Value);
                    }
                    else
                    {
                        // Image URLs are rebuilt from the index and the timestamp name stored when
                        // the image was saved.
                        chartInformation = new ChartData("../EasyXLSImage/" + UserSession + "/Image" + (minPos - chartCount) + "_" + availableImageNames[minPos - chartCount] + ".png",
                            sortedChartsIndex_startCol_startRow[minPos][1], sortedChartsIndex_startCol_startRow[minPos][0],
                            sizeArrayW[minPos - chartCount], sizeArrayH[minPos - chartCount]);
                    }
                    objRow["PictureURL" + columnIndex] = chartInformation;

                    // A DataRow is added to the table when it is first used; later drawings on the
                    // same row write into the already added row.
                    if (previousMinPos == -1 || sortedChartsIndex_startCol_startRow[minPos][1] != sortedChartsIndex_startCol_startRow[previousMinPos][1])
                    {
                        result.Rows.Add(objRow);
                    }

                    previousMinPos = minPos;
                }
                #endregion
            }
            else
            {
                // A chart sheet renders its single chart into a one-cell table at position 0, 0.
                chartCount = 1;
                var chartsFromSheet = getChartFromSheet(0, document, sheetNo, isDashboard);

                Chart chartFromSheet = chartsFromSheet.Key;
                string timeChartFromSheet = chartsFromSheet.Value;

                ChartData chartFromSheetData = new ChartData("../EasyXLSChartFiles/" + UserSession + "/Chart0_" + timeChartFromSheet + ".png", 0, 0,
                    chartFromSheet.Width.Value, chartFromSheet.Height.Value);

                DataRow objRow = result.NewRow();
                result.Columns.Add("PictureURL" + 0, typeof(ChartData));
                objRow[0] = chartFromSheetData;
                result.Rows.Add(objRow);
            }

            return result;
        }
    }
}
