// Stand-in for MS Chart for ASP.NET (System.Web.UI.DataVisualization.Charting), a renderer that is in
// neither Mono nor NuGet. It holds what the site sets on a chart and draws a plain picture of it:
// back colour, title, legend texts, and each series as bars, slices or a line. Only the members the site calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Web.UI.WebControls;

namespace System.Web.UI.DataVisualization.Charting
{
    public enum SeriesChartType { Point, Line, Spline, Bar, StackedBar, StackedBar100, Column, StackedColumn, StackedColumn100, Area, SplineArea, StackedArea, StackedArea100, Pie, Doughnut, Stock, Bubble, Radar }
    public enum GradientStyle { None, LeftRight, TopBottom, Center, DiagonalLeft, DiagonalRight }
    public enum MarkerStyle { None, Square, Circle, Diamond, Triangle, Cross, Star4, Star6, Star10 }
    public enum ChartDashStyle { NotSet, Dash, DashDot, DashDotDot, Solid }
    public enum TickMarkStyle { None, OutsideArea, InsideArea, AcrossAxis }
    public enum Docking { Top, Right, Bottom, Left }
    public enum BorderSkinStyle { None }
    public enum PointSortOrder { Descending }
    public enum LightStyle { Simplistic }
    public enum LabelAutoFitStyles { DecreaseFont }
    public enum DateTimeIntervalType { Number }
    public enum ChartValueType { Date }
    public enum ChartColorPalette { None }
    public enum AxisType { Secondary }
    public enum LegendItemOrder { SameAsSeriesOrder, ReversedSeriesOrder }
    public enum ChartImageFormat { Png }

    /// <summary>A list of chart elements, read by index or by name.</summary>
    public class ElementList<T> : List<T>
    {
        internal Func<T, string> NameOf = item => "";

        /// <summary>
        /// A name that matches nothing gives null in this stub, unlike MS Chart, which throws an
        /// ArgumentException. Titles and Legends keep the default NameOf, which gives "" for every
        /// item, so only an empty name finds anything: the first item.
        /// </summary>
        public T this[string name]
        {
            get { return Find(item => NameOf(item) == name); }
        }
    }

    /// <summary>
    /// SaveImage draws only the back colour, titles, legend texts and series, always with a
    /// right-hand legend. Axes, grids, gradients, borders, 3D, markers and labels set on the chart
    /// or its areas are not drawn, unlike MS Chart, which renders them.
    /// </summary>
    public class Chart
    {
        public Unit Width = Unit.Pixel(300);
        public Unit Height = Unit.Pixel(300);
        public Color BackColor = Color.White;
        public Color BackSecondaryColor = Color.Empty;
        public GradientStyle BackGradientStyle = GradientStyle.None;
        public BorderSkin BorderSkin = new BorderSkin();
        public ChartDashStyle BorderlineDashStyle = ChartDashStyle.NotSet;
        public int BorderlineWidth = 1;
        public Color BorderlineColor = Color.Empty;
        public ElementList<Title> Titles = new ElementList<Title>();
        public ElementList<ChartArea> ChartAreas = new ElementList<ChartArea> { NameOf = area => area.Name };
        public SeriesCollection Series = new SeriesCollection();
        public ElementList<Legend> Legends = new ElementList<Legend>();
        public ChartColorPalette Palette = ChartColorPalette.None;
        public Color[] PaletteCustomColors = new Color[0];
        internal PointSortOrder? SortOrder;

        private static readonly Color[] DefaultColors =
        {
            Color.FromArgb(65, 140, 240), Color.FromArgb(252, 180, 65), Color.FromArgb(224, 64, 10), Color.FromArgb(5, 100, 146),
            Color.FromArgb(191, 191, 191), Color.FromArgb(26, 59, 105), Color.FromArgb(255, 227, 130), Color.FromArgb(18, 156, 221)
        };

        /// <summary>
        /// This stub only records the order, and nothing reads it. Points are neither aligned nor
        /// sorted, unlike MS Chart, which aligns the points of all series by axis label and sorts
        /// them.
        /// </summary>
        public void AlignDataPointsByAxisLabel(PointSortOrder sortOrder)
        {
            SortOrder = sortOrder;
        }

        private Color ColorAt(int index, Color color)
        {
            if (!color.IsEmpty && color != Color.Transparent) return color;
            if (index < PaletteCustomColors.Length && !PaletteCustomColors[index].IsEmpty) return PaletteCustomColors[index];
            return DefaultColors[index % DefaultColors.Length];
        }

        /// <summary>Draws a plain picture of the chart: back colour, title, legend texts, and the series' points.</summary>
        public void SaveImage(string path, ChartImageFormat format)
        {
            int width = Math.Max(1, (int)Width.Value), height = Math.Max(1, (int)Height.Value);
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 8))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(BackColor.IsEmpty ? Color.White : BackColor);
                float top = 4;
                foreach (Title title in Titles)
                    if (!string.IsNullOrEmpty(title.Text))
                    {
                        using (Brush brush = new SolidBrush(title.ForeColor))
                            g.DrawString(title.Text, title.Font ?? font, brush, new RectangleF(0, top, width, 30), new StringFormat { Alignment = StringAlignment.Center });
                        top += 24;
                    }
                List<Series> drawn = Series.FindAll(s => s.Points.Count > 0);
                bool pie = drawn.Count > 0 && (drawn[0].ChartType == SeriesChartType.Pie || drawn[0].ChartType == SeriesChartType.Doughnut);
                List<KeyValuePair<string, Color>> legend = new List<KeyValuePair<string, Color>>();
                if (pie)
                    for (int i = 0; i < drawn[0].Points.Count; i++)
                        legend.Add(new KeyValuePair<string, Color>(drawn[0].Points[i].AxisLabel, ColorAt(i, drawn[0].Points[i].Color)));
                else
                    for (int i = 0; i < drawn.Count; i++)
                        legend.Add(new KeyValuePair<string, Color>(drawn[i].LegendText != "" ? drawn[i].LegendText : drawn[i].Name, ColorAt(i, drawn[i].Color)));
                float legendWidth = 0;
                if (Legends.Count > 0)
                {
                    foreach (KeyValuePair<string, Color> item in legend)
                        legendWidth = Math.Max(legendWidth, g.MeasureString(item.Key, font).Width + 16);
                    for (int i = 0; i < legend.Count; i++)
                    {
                        float y = top + 4 + i * 14;
                        using (Brush brush = new SolidBrush(legend[i].Value)) g.FillRectangle(brush, width - legendWidth, y + 2, 8, 8);
                        g.DrawString(legend[i].Key, font, Brushes.Black, width - legendWidth + 10, y);
                    }
                }
                RectangleF plot = new RectangleF(30, top + 4, Math.Max(1, width - legendWidth - 40), Math.Max(1, height - top - 24));
                if (pie) DrawPie(g, drawn[0], plot);
                else DrawSeries(g, drawn, plot);
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        private void DrawPie(Graphics g, Series series, RectangleF plot)
        {
            double total = 0;
            foreach (DataPoint point in series.Points) total += Math.Abs(point.YValues[0]);
            float size = Math.Min(plot.Width, plot.Height);
            RectangleF circle = new RectangleF(plot.X + (plot.Width - size) / 2, plot.Y + (plot.Height - size) / 2, size, size);
            float angle = -90;
            for (int i = 0; i < series.Points.Count && total > 0; i++)
            {
                float sweep = (float)(Math.Abs(series.Points[i].YValues[0]) / total * 360);
                using (Brush brush = new SolidBrush(ColorAt(i, series.Points[i].Color))) g.FillPie(brush, circle.X, circle.Y, circle.Width, circle.Height, angle, sweep);
                angle += sweep;
            }
        }

        private void DrawSeries(Graphics g, List<Series> drawn, RectangleF plot)
        {
            double max = 0, min = 0;
            int count = 0;
            foreach (Series series in drawn)
                foreach (DataPoint point in series.Points)
                {
                    max = Math.Max(max, point.YValues[0]);
                    min = Math.Min(min, point.YValues[0]);
                    count = Math.Max(count, series.Points.Count);
                }
            if (max == min) max = min + 1;
            g.DrawRectangle(Pens.Gray, plot.X, plot.Y, plot.Width, plot.Height);
            for (int s = 0; s < drawn.Count; s++)
            {
                Series series = drawn[s];
                Color color = ColorAt(s, series.Color);
                bool bars = series.ChartType == SeriesChartType.Column || series.ChartType == SeriesChartType.StackedColumn || series.ChartType == SeriesChartType.StackedColumn100;
                bool rows = series.ChartType == SeriesChartType.Bar || series.ChartType == SeriesChartType.StackedBar || series.ChartType == SeriesChartType.StackedBar100;
                PointF[] line = new PointF[series.Points.Count];
                for (int i = 0; i < series.Points.Count; i++)
                {
                    double value = series.Points[i].YValues[0];
                    float slot = (rows ? plot.Height : plot.Width) / count;
                    float part = slot * 0.8f / drawn.Count;
                    float length = (float)((value - min) / (max - min)) * (rows ? plot.Width : plot.Height);
                    using (Brush brush = new SolidBrush(color))
                    {
                        if (bars)
                            g.FillRectangle(brush, plot.X + i * slot + slot * 0.1f + s * part, plot.Bottom - length, part, length);
                        else if (rows)
                            g.FillRectangle(brush, plot.X, plot.Y + i * slot + slot * 0.1f + s * part, length, part);
                    }
                    line[i] = new PointF(plot.X + i * (plot.Width / count) + plot.Width / count / 2, plot.Bottom - length);
                }
                if (!bars && !rows && line.Length > 0)
                    using (Pen pen = new Pen(color, Math.Max(1, series.BorderWidth)))
                    {
                        if (line.Length > 1) g.DrawLines(pen, line);
                        foreach (PointF point in line) g.FillEllipse(new SolidBrush(color), point.X - 2, point.Y - 2, 4, 4);
                    }
            }
        }
    }

    public class BorderSkin
    {
        public BorderSkinStyle SkinStyle = BorderSkinStyle.None;
        public Color BackColor = Color.Empty;
        public Color PageColor = Color.Empty;
    }

    public class Title
    {
        public string Text = "";
        public Font Font;
        public Color ForeColor = Color.Black;
        public Color BackColor = Color.Empty;
        public Color BackSecondaryColor = Color.Empty;
        public GradientStyle BackGradientStyle = GradientStyle.None;
        public ContentAlignment Alignment = ContentAlignment.MiddleCenter;
    }

    public class Legend
    {
        public Font Font;
        public Color ForeColor = Color.Black;
        public Color BackColor = Color.Empty;
        public Color BackSecondaryColor = Color.Empty;
        public GradientStyle BackGradientStyle = GradientStyle.None;
        public Color BorderColor = Color.Empty;
        public ChartDashStyle BorderDashStyle = ChartDashStyle.Solid;
        public int BorderWidth = 1;
        public Docking Docking = Docking.Right;
        public StringAlignment Alignment = StringAlignment.Near;
        public LegendItemOrder LegendItemOrder = LegendItemOrder.SameAsSeriesOrder;
        public bool IsDockedInsideChartArea;
        public bool IsTextAutoFit = true;
        public int AutoFitMinFontSize = 7;
        public float MaximumAutoSize = 50;
    }

    public class ChartArea
    {
        public string Name = "";
        public Color BackColor = Color.Empty;
        public Color BackSecondaryColor = Color.Empty;
        public GradientStyle BackGradientStyle = GradientStyle.None;
        public Color BorderColor = Color.Empty;
        public ChartArea3DStyle Area3DStyle;
        public Axis AxisX = new Axis();
        public Axis AxisY = new Axis();
        public Axis AxisY2 = new Axis();

        public ChartArea()
        {
            Area3DStyle = new ChartArea3DStyle(this);
        }
    }

    public class ChartArea3DStyle
    {
        public bool Enable3D;
        public int Perspective;
        public int Inclination = 30;
        public int Rotation = 30;
        public bool IsClustered;
        public bool IsRightAngleAxes = true;
        public LightStyle LightStyle = LightStyle.Simplistic;
        public int PointGapDepth = 100;

        public ChartArea3DStyle(ChartArea chartArea)
        {
        }
    }

    public class Axis
    {
        public string Name = "";
        public string Title = "";
        public Font TitleFont;
        public Color TitleForeColor = Color.Black;
        public StringAlignment TitleAlignment = StringAlignment.Center;
        public bool IsLogarithmic;
        public bool IsLabelAutoFit = true;
        public bool IsMarginVisible = true;
        public bool IsMarksNextToAxis = true;
        public bool IsReversed;
        public bool IsStartedFromZero = true;
        public LabelStyle LabelStyle = new LabelStyle();
        public LabelAutoFitStyles LabelAutoFitStyle = LabelAutoFitStyles.DecreaseFont;
        public int LabelAutoFitMinFontSize = 6;
        public double Interval;
        public DateTimeIntervalType IntervalType = DateTimeIntervalType.Number;
        public Color LineColor = Color.Black;
        public ChartDashStyle LineDashStyle = ChartDashStyle.Solid;
        public int LineWidth = 1;
        public TickMark MajorTickMark = new TickMark { Enabled = true, TickMarkStyle = TickMarkStyle.OutsideArea };
        public TickMark MinorTickMark = new TickMark();
        public Grid MajorGrid = new Grid { Enabled = true };
        public Grid MinorGrid = new Grid();
        public double Crossing = double.NaN;
        public double Maximum = double.NaN;
        public double Minimum = double.NaN;
    }

    public class LabelStyle
    {
        public Font Font;
        public Color ForeColor = Color.Black;
        public int Angle;
        public bool Enabled = true;
        public bool IsEndLabelVisible = true;
        public string Format = "";
    }

    public class Grid
    {
        public bool Enabled;
        public Color LineColor = Color.Black;
        public ChartDashStyle LineDashStyle = ChartDashStyle.Solid;
        public int LineWidth = 1;
        public double Interval;
    }

    public class TickMark : Grid
    {
        public TickMarkStyle TickMarkStyle = TickMarkStyle.None;
    }

    /// <summary>Named custom properties, as MS Chart keeps them on series and points.</summary>
    public class CustomProperties
    {
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

        public string this[string name]
        {
            get { string value; return _properties.TryGetValue(name, out value) ? value : ""; }
            set { _properties[name] = value; }
        }
    }

    public class EmptyPointStyle
    {
        public Color Color = Color.Empty;
        public int BorderWidth = 1;
        public ChartDashStyle BorderDashStyle = ChartDashStyle.Solid;
    }

    public class SeriesCollection : ElementList<Series>
    {
        public SeriesCollection()
        {
            NameOf = series => series.Name;
        }

        public Series Add(string name)
        {
            Series series = new Series(name);
            Add(series);
            return series;
        }
    }

    public class Series : CustomProperties
    {
        public string Name;
        public SeriesChartType ChartType = SeriesChartType.Column;
        public ChartValueType XValueType;
        public string LegendText = "";
        public string Label = "";
        public Color Color = Color.Empty;
        public Color BorderColor = Color.Empty;
        public ChartDashStyle BorderDashStyle = ChartDashStyle.Solid;
        public int BorderWidth = 1;
        public MarkerStyle MarkerStyle = MarkerStyle.None;
        public int MarkerSize = 5;
        public Color MarkerColor = Color.Empty;
        public Color MarkerBorderColor = Color.Empty;
        public int MarkerBorderWidth = 1;
        public bool IsValueShownAsLabel;
        public AxisType YAxisType;
        public EmptyPointStyle EmptyPointStyle = new EmptyPointStyle();
        public DataPointCollection Points = new DataPointCollection();

        public Series(string name)
        {
            Name = name ?? "";
        }
    }

    public class DataPoint : CustomProperties
    {
        public double XValue;
        public string AxisLabel = "";
        public double[] YValues = new double[] { 0 };
        public bool IsEmpty;
        public Color Color = Color.Empty;
    }

    public class DataPointCollection : List<DataPoint>
    {
        private static double Number(object value)
        {
            return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static List<object> Items(IEnumerable values)
        {
            List<object> items = new List<object>();
            if (values != null) foreach (object value in values) items.Add(value);
            return items;
        }

        /// <summary>Adds a point: its X value (a number, or a label) and its Y values.</summary>
        public void AddXY(object xValue, params object[] yValues)
        {
            DataPoint point = new DataPoint();
            double x;
            if (xValue is string && !double.TryParse((string)xValue, out x)) { point.AxisLabel = (string)xValue; point.XValue = Count + 1; }
            else { point.XValue = Number(xValue); point.AxisLabel = Convert.ToString(xValue); }
            point.YValues = Array.ConvertAll(yValues, y => Number(y));
            Add(point);
        }

        /// <summary>
        /// Both field names are ignored, and each item of the sequences is taken as the value
        /// itself. MS Chart uses the named fields to read the values from the bound items.
        /// </summary>
        public void DataBindXY(IEnumerable xValue, string xField, IEnumerable yValue, string yFields)
        {
            DataBindXY(xValue, new IEnumerable[] { yValue });
        }

        public void DataBindXY(IEnumerable xValue, params IEnumerable[] yValues)
        {
            Clear();
            List<object> xs = Items(xValue);
            List<List<object>> ys = new List<IEnumerable>(yValues).ConvertAll(Items);
            for (int i = 0; i < xs.Count; i++)
                AddXY(xs[i], ys.ConvertAll(y => i < y.Count ? y[i] : (object)0.0).ToArray());
        }

        public void DataBindY(params IEnumerable[] yValue)
        {
            List<List<object>> ys = new List<IEnumerable>(yValue).ConvertAll(Items);
            int count = ys.Count == 0 ? 0 : ys[0].Count;
            object[] xs = new object[count];
            for (int i = 0; i < count; i++) xs[i] = (double)(i + 1);
            DataBindXY(xs, yValue);
        }
    }
}

namespace System.Web.UI.DataVisualization.Charting.Utilities
{
    /// <summary>
    /// Collects a pie series' small points into a supplemental series (a second pie, or a stacked column),
    /// leaving them as one "Other" slice in the first where ShowCollectedDataAsOneSlice is set.
    /// </summary>
    public class PieCollectedDataHelper
    {
        private readonly Chart _chart;
        public bool UseStackedChart;
        public string CollectedType = "percentage";
        public double CollectedValue = 5;
        public bool ShowCollectedDataAsOneSlice;
        public float SupplementedAreaSizeRatio = 0.9f;
        public System.Drawing.RectangleF ChartAreaPosition;
        public Series supplementalSeries;

        public PieCollectedDataHelper(Chart chart)
        {
            _chart = chart;
        }

        public void ShowSmallSegmentsAsSupplementalPie(string seriesName)
        {
            Series series = _chart.Series[seriesName];
            supplementalSeries = new Series(seriesName + "_Supplemental");
            supplementalSeries.ChartType = UseStackedChart ? SeriesChartType.StackedColumn : SeriesChartType.Pie;
            if (series == null) return;
            double total = 0;
            foreach (DataPoint point in series.Points) total += point.YValues[0];
            double collected = 0;
            for (int i = series.Points.Count - 1; i >= 0; i--)
            {
                DataPoint point = series.Points[i];
                bool small = CollectedType == "position" ? i >= series.Points.Count - CollectedValue
                    : CollectedType == "value" ? point.YValues[0] < CollectedValue
                    : total != 0 && point.YValues[0] * 100 / total < CollectedValue;
                if (!small) continue;
                supplementalSeries.Points.Insert(0, point);
                series.Points.RemoveAt(i);
                collected += point.YValues[0];
            }
            if (ShowCollectedDataAsOneSlice && supplementalSeries.Points.Count > 0)
                series.Points.AddXY("Other", collected);
            _chart.Series.Add(supplementalSeries);
        }
    }
}
