// Stand-in for the EasyXLS library (not served by any registry): the chart model (chart, series,
// axes, title, legend, gridlines). Only the members the site calls.
using System.Collections.Generic;
using NPOI;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using EasyXLS.Drawings;
using EasyXLS.Drawings.Formatting;

namespace EasyXLS.Charts
{
    public class ExcelChart : DrawingObject
    {
        internal int ChartType;
        internal List<ExcelSeries> Series = new List<ExcelSeries>();
        internal string CategoryLabels = "";
        internal ExcelTitle Title = new ExcelTitle();
        internal ExcelChartLegend Legend = new ExcelChartLegend();
        internal ExcelAxis CategoryAxis = new ExcelAxis(), ValueAxis = new ExcelAxis();
        internal ExcelChartGridlines XMajor = new ExcelChartGridlines(), XMinor = new ExcelChartGridlines(),
            YMajor = new ExcelChartGridlines(), YMinor = new ExcelChartGridlines();
        internal ExcelChartArea ChartArea = new ExcelChartArea();
        internal ExcelPlotArea PlotArea = new ExcelPlotArea();
        internal bool RightAngleAxes = true;
        internal int Perspective = 30, Elevation = 15, Rotation = 20, SeriesGap = 150, FirstSliceAngle, SplitType;
        internal double SplitPosition = 1.0;

        /// <summary>The charts of a worksheet's drawing, or a chart sheet's chart.</summary>
        internal static List<ExcelChart> Read(ExcelSheet sheet)
        {
            List<ExcelChart> charts = new List<ExcelChart>();
            XSSFSheet xlsx = sheet.Sheet as XSSFSheet;
            if (xlsx != null)
            {
                foreach (POIXMLDocumentPart part in xlsx.GetRelations())
                    if (part is XSSFDrawing)
                        ChartXml.ReadDrawing(sheet.Sheet, (XSSFDrawing)part, charts);
            }
            else if (sheet.Sheet is HSSFSheet)
                ChartRecords.Read((HSSFSheet)sheet.Sheet, charts);
            return charts;
        }

        public int easy_getChartType() { return ChartType; }
        public int SeriesCount() { return Series.Count; }
        public ExcelSeries easy_getSeriesAt(int index) { return Series[index]; }
        public string easy_getCategoryXAxisLabels() { return CategoryLabels; }
        public ExcelTitle getChartTitle() { return Title; }
        public ExcelChartLegend easy_getLegend() { return Legend; }
        public ExcelAxis easy_getCategoryXAxis() { return CategoryAxis; }
        public ExcelAxis easy_getValueYAxis() { return ValueAxis; }
        public ExcelChartGridlines easy_getXAxisMajorGridlines() { return XMajor; }
        public ExcelChartGridlines easy_getXAxisMinorGridlines() { return XMinor; }
        public ExcelChartGridlines easy_getYAxisMajorGridlines() { return YMajor; }
        public ExcelChartGridlines easy_getYAxisMinorGridlines() { return YMinor; }
        public ExcelChartArea easy_getChartArea() { return ChartArea; }
        public ExcelPlotArea easy_getPlotArea() { return PlotArea; }
        public bool easy_Use3DPerspective() { return !RightAngleAxes; }
        public int easy_get3DPerspective() { return Perspective; }
        public int easy_get3DElevation() { return Elevation; }
        public int easy_get3DRotation() { return Rotation; }
        public int easy_getSeriesGap() { return SeriesGap; }
        public int getFirstSliceAngle() { return FirstSliceAngle; }
        public int getSplitType() { return SplitType; }
        public double getSplitPosition() { return SplitPosition; }
    }

    public class ExcelSeries
    {
        internal string Name = "", Values = "";
        internal ExcelDataLabels DataLabels;
        internal FillFormat Fill = new FillFormat(), MarkerFill = new FillFormat();
        internal LineColorFormat LineColor = new LineColorFormat(), MarkerLineColor = new LineColorFormat();
        internal LineStyleFormat LineStyle = new LineStyleFormat(), MarkerLineStyle = new LineStyleFormat();
        internal int MarkerType = -1, MarkerSize = 5;

        public string getName() { return Name; }
        public string getValues() { return Values; }
        public ExcelDataLabels getDataLabels() { return DataLabels; }
        public FillFormat getFillFormat() { return Fill; }
        public LineColorFormat getLineColorFormat() { return LineColor; }
        public LineStyleFormat getLineStyleFormat() { return LineStyle; }
        public FillFormat getMarkerFillFormat() { return MarkerFill; }
        public LineColorFormat getMarkerLineColorFormat() { return MarkerLineColor; }
        public LineStyleFormat getMarkerLineStyleFormat() { return MarkerLineStyle; }
        public int getMarkerType() { return MarkerType; }
        public int getMarkerSize() { return MarkerSize; }
    }

    public class ExcelDataLabels
    {
        internal bool Value, Percentage, CategoryName, BubbleSize;

        public bool ShowValue() { return Value; }
        public bool ShowPercentage() { return Percentage; }
        public bool ShowCategoryName() { return CategoryName; }
        public bool ShowBubbleSize() { return BubbleSize; }
    }

    public class ExcelTitle : AlignDrawingObject
    {
        internal string Text = "";

        public string getText() { return Text; }
    }

    public class ExcelChartLegend : AlignDrawingObject
    {
        internal bool Visible = true;
        internal int Placement = 3;
        internal LineColorFormat LineColor = new LineColorFormat();
        internal LineStyleFormat LineStyle = new LineStyleFormat();

        public bool IsVisible() { return Visible; }
        public int getPlacement() { return Placement; }
        public LineColorFormat getLineColorFormat() { return LineColor; }
        public LineStyleFormat getLineStyleFormat() { return LineStyle; }
    }

    public class ExcelChartGridlines
    {
        internal bool Visible;
        internal LineColorFormat LineColor = new LineColorFormat();
        internal LineStyleFormat LineStyle = new LineStyleFormat();

        public bool IsVisible() { return Visible; }
        public LineColorFormat getLineColorFormat() { return LineColor; }
        public LineStyleFormat getLineStyleFormat() { return LineStyle; }
    }

    public class ExcelChartArea
    {
        internal FillFormat Fill = new FillFormat();
        internal LineColorFormat LineColor = new LineColorFormat();
        internal LineStyleFormat LineStyle = new LineStyleFormat();

        public FillFormat getFillFormat() { return Fill; }
        public LineColorFormat getLineColorFormat() { return LineColor; }
        public LineStyleFormat getLineStyleFormat() { return LineStyle; }
    }

    public class ExcelPlotArea
    {
        internal FillFormat Fill = new FillFormat();

        public FillFormat getFillFormat() { return Fill; }
    }

    public class ExcelAxis : AlignDrawingObject
    {
        internal ExcelTitle Title = new ExcelTitle();
        internal string NumberFormat = "General";
        internal double? Minimum, Maximum, MajorUnit, MinorUnit, CrossValue;
        internal bool Logarithmic, Reversed, CrossBetweenCategories = true, MaximumCross;
        internal int MajorTickMark = 2, MinorTickMark = 0, TickLabelPosition = 1;
        internal LineColorFormat LineColor = new LineColorFormat();
        internal LineStyleFormat LineStyle = new LineStyleFormat();

        public ExcelTitle getAxisTitle() { return Title; }
        public string getNumberFormat() { return NumberFormat; }
        public bool IsAutomaticMinimumValue() { return Minimum == null; }
        public double getMinimumValue() { return Minimum ?? 0; }
        public bool IsAutomaticMaximumValue() { return Maximum == null; }
        public double getMaximumValue() { return Maximum ?? 0; }
        public bool IsAutomaticMajorUnit() { return MajorUnit == null; }
        public double getMajorUnit() { return MajorUnit ?? 0; }
        public bool IsAutomaticMinorUnit() { return MinorUnit == null; }
        public double getMinorUnit() { return MinorUnit ?? 0; }
        public int getMajorTickMarkType() { return MajorTickMark; }
        public int getMinorTickMarkType() { return MinorTickMark; }
        public int getTickMarkLabel() { return TickLabelPosition; }
        public bool IsLogarithmicScale() { return Logarithmic; }
        public bool IsReverseOrder() { return Reversed; }
        public double getCrossValue() { return CrossValue ?? 0; }
        public bool IsCrossedBetweenCategories() { return CrossBetweenCategories; }
        public bool IsAutomaticCategoryAxisCrossesValue() { return CrossValue == null; }
        public bool IsMaximumCross() { return MaximumCross; }
        public LineColorFormat getLineColorFormat() { return LineColor; }
        public LineStyleFormat getLineStyleFormat() { return LineStyle; }
    }
}
