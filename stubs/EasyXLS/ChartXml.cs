// Stand-in for the EasyXLS library (not served by any registry): reads the charts of an .xlsx
// sheet from its drawing and chart parts (DrawingML) into the EasyXLS chart model, and the
// pictures of that drawing with their anchors.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;
using NPOI;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using EasyXLS.Drawings;
using EasyXLS.Drawings.Formatting;
using EasyXLS.Themes;

namespace EasyXLS.Charts
{
    /// <summary>
    /// Reads the charts and pictures of an .xlsx drawing part with XmlDocument: ReadDrawing walks
    /// each anchor element of the drawing, follows the relationship id found at the given path to
    /// its package part, lets the callback build a chart or image from that part, and places it by
    /// the anchor (pos and ext values are EMU, divided by 9525 to get pixels). ReadChart fills the
    /// chart from the chart part's XML, using the fallback values passed to Int, Val, Flag and
    /// Number wherever an element is absent. It also reads each series, the chart's type and its
    /// two axes, and resolves DrawingML colours to RGB or theme colours.
    /// </summary>
    internal static class ChartXml
    {
        private const string XDR = "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";
        private const string A = "http://schemas.openxmlformats.org/drawingml/2006/main";
        private const string C = "http://schemas.openxmlformats.org/drawingml/2006/chart";
        private const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private static readonly string[] SchemeColors = { "bg1", "tx1", "bg2", "tx2", "accent1", "accent2", "accent3", "accent4", "accent5", "accent6", "hlink", "folHlink" };
        private static readonly string[] SchemeAliases = { "lt1", "dk1", "lt2", "dk2" };

        private static XmlNamespaceManager Names(XmlDocument xml)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(xml.NameTable);
            ns.AddNamespace("xdr", XDR);
            ns.AddNamespace("a", A);
            ns.AddNamespace("c", C);
            ns.AddNamespace("r", R);
            return ns;
        }

        private static XmlDocument Load(POIXMLDocumentPart part)
        {
            XmlDocument xml = new XmlDocument();
            using (System.IO.Stream stream = part.GetPackagePart().GetInputStream())
                xml.Load(stream);
            return xml;
        }

        /// <summary>Each chart frame of the drawing, with its anchor.</summary>
        public static void ReadDrawing(ISheet sheet, XSSFDrawing drawing, List<ExcelChart> charts)
        {
            ReadDrawing(sheet, drawing, ".//c:chart", "id", part =>
            {
                ExcelChart chart = new ExcelChart();
                ReadChart(chart, Load(part));
                charts.Add(chart);
                return chart;
            });
        }

        /// <summary>Each picture of the drawing, with its anchor.</summary>
        public static void ReadPictures(ISheet sheet, XSSFDrawing drawing, List<ExcelImage> images)
        {
            ReadDrawing(sheet, drawing, "xdr:pic/xdr:blipFill/a:blip", "embed", part =>
            {
                XSSFPictureData picture = part as XSSFPictureData;
                if (picture == null) return null;
                ExcelImage image = new ExcelImage(picture.Data);
                images.Add(image);
                return image;
            });
        }

        /// <summary>Each anchor of the drawing whose object links a part at the path: the object that part makes, placed by the anchor.</summary>
        private static void ReadDrawing(ISheet sheet, XSSFDrawing drawing, string path, string link, Func<POIXMLDocumentPart, DrawingObject> read)
        {
            XmlDocument xml = Load(drawing);
            XmlNamespaceManager ns = Names(xml);
            foreach (XmlElement anchor in xml.DocumentElement.ChildNodes.OfType())
            {
                XmlElement linked = (XmlElement)anchor.SelectSingleNode(path, ns);
                POIXMLDocumentPart part = linked == null ? null : drawing.GetRelationById(linked.GetAttribute(link, R));
                DrawingObject drawn = part == null ? null : read(part);
                if (drawn != null) Place(sheet, drawn, anchor, ns);
            }
        }

        private static IEnumerable<XmlElement> OfType(this XmlNodeList nodes)
        {
            foreach (XmlNode node in nodes)
                if (node is XmlElement) yield return (XmlElement)node;
        }

        private static int Int(XmlNode node, string path, XmlNamespaceManager ns, int fallback = 0)
        {
            XmlNode found = node == null ? null : node.SelectSingleNode(path, ns);
            return found == null ? fallback : (int)long.Parse(found.InnerText.Trim(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Places the object by its anchor: two cells, a cell and a size, or a point and a size (pos and ext, in EMU).
        /// A size of zero keeps the object's default size.
        /// </summary>
        private static void Place(ISheet sheet, DrawingObject drawn, XmlElement anchor, XmlNamespaceManager ns)
        {
            XmlNode from = anchor.SelectSingleNode("xdr:from", ns), to = anchor.SelectSingleNode("xdr:to", ns) ?? from;
            XmlElement ext = (XmlElement)anchor.SelectSingleNode("xdr:ext", ns), pos = (XmlElement)anchor.SelectSingleNode("xdr:pos", ns);
            if (from != null)
                drawn.Place(sheet, new XSSFClientAnchor(Int(from, "xdr:colOff", ns), Int(from, "xdr:rowOff", ns), Int(to, "xdr:colOff", ns), Int(to, "xdr:rowOff", ns),
                    Int(from, "xdr:col", ns), Int(from, "xdr:row", ns), Int(to, "xdr:col", ns), Int(to, "xdr:row", ns)));
            else if (pos != null)
                drawn.PlaceAt(sheet, (int)(long.Parse(pos.GetAttribute("x")) / 9525), (int)(long.Parse(pos.GetAttribute("y")) / 9525));
            if (to == from && ext != null)
                drawn.Resize((int)(long.Parse(ext.GetAttribute("cx")) / 9525), (int)(long.Parse(ext.GetAttribute("cy")) / 9525));
        }

        private static string Val(XmlNode node, string path, XmlNamespaceManager ns, string fallback = "")
        {
            XmlElement found = node == null ? null : (XmlElement)node.SelectSingleNode(path, ns);
            return found == null ? fallback : found.GetAttribute("val");
        }

        private static bool Flag(XmlNode node, string path, XmlNamespaceManager ns, bool absent)
        {
            XmlElement found = node == null ? null : (XmlElement)node.SelectSingleNode(path, ns);
            if (found == null) return absent;
            string value = found.GetAttribute("val");
            return value == "" || value == "1" || value == "true";
        }

        private static double? Number(XmlNode node, string path, XmlNamespaceManager ns)
        {
            string value = Val(node, path, ns, null);
            return value == null ? (double?)null : double.Parse(value, CultureInfo.InvariantCulture);
        }

        private static void ReadChart(ExcelChart chart, XmlDocument xml)
        {
            XmlNamespaceManager ns = Names(xml);
            XmlNode space = xml.DocumentElement, root = space.SelectSingleNode("c:chart", ns);
            XmlNode plot = root.SelectSingleNode("c:plotArea", ns);
            XmlNode title = root.SelectSingleNode("c:title", ns);
            if (title != null) ReadText(chart.Title, title, ns);
            XmlNode view = root.SelectSingleNode("c:view3D", ns);
            chart.Elevation = Int(view, "c:rotX/@val", ns, 15);
            chart.Rotation = Int(view, "c:rotY/@val", ns, 20);
            chart.Perspective = Int(view, "c:perspective/@val", ns, 30);
            chart.RightAngleAxes = Flag(view, "c:rAngAx", ns, true);
            XmlNode legend = root.SelectSingleNode("c:legend", ns);
            chart.Legend.Visible = legend != null;
            chart.Legend.Placement = Array.IndexOf(new[] { "b", "tr", "t", "r", "l" }, Val(legend, "c:legendPos", ns, "r"));
            if (legend != null) ReadBox(chart.Legend, legend, ns);
            ReadFill(chart.ChartArea.Fill, space.SelectSingleNode("c:spPr", ns), ns);
            ReadLine(chart.ChartArea.LineColor, chart.ChartArea.LineStyle, space.SelectSingleNode("c:spPr/a:ln", ns), ns);
            ReadFill(chart.PlotArea.Fill, plot.SelectSingleNode("c:spPr", ns), ns);

            XmlNode type = null;
            foreach (XmlElement element in plot.ChildNodes.OfType())
                if (element.LocalName.EndsWith("Chart") && (type == null || element.LocalName == "stockChart")) type = element;
            if (type == null) return;
            chart.ChartType = ChartType(type, plot, ns);
            chart.SeriesGap = Int(type, "c:gapWidth/@val", ns, 150);
            chart.FirstSliceAngle = Int(type, "c:firstSliceAng/@val", ns, 0);
            chart.SplitType = Array.IndexOf(new[] { "pos", "val", "percent" }, Val(type, "c:splitType", ns, "pos"));
            chart.SplitPosition = Number(type, "c:splitPos", ns) ?? 1.0;
            foreach (XmlElement series in plot.SelectNodes("*/c:ser", ns).OfType())
                chart.Series.Add(ReadSeries(series, ns));
            XmlNode firstSeries = plot.SelectSingleNode("*/c:ser", ns);
            string categories = Formula(firstSeries, "c:cat/*/c:f", ns);
            chart.CategoryLabels = categories != "" ? categories : Formula(firstSeries, "c:xVal/*/c:f", ns);

            XmlNode categoryAxis = plot.SelectSingleNode("c:catAx|c:dateAx", ns) ?? plot.SelectSingleNode("c:valAx[c:axPos/@val='b']", ns);
            XmlNode valueAxis = plot.SelectSingleNode("c:valAx[not(c:axPos/@val='b')]", ns) ?? plot.SelectSingleNode("c:valAx", ns);
            ReadAxis(chart.CategoryAxis, chart.XMajor, chart.XMinor, categoryAxis, ns);
            ReadAxis(chart.ValueAxis, chart.YMajor, chart.YMinor, valueAxis, ns);
        }

        /// <summary>The chart's type, numbered as Excel's xlChartType constants are grouped in EasyXLSGridChart.</summary>
        private static int ChartType(XmlNode type, XmlNode plot, XmlNamespaceManager ns)
        {
            string grouping = Val(type, "c:grouping", ns, "standard");
            int stacking = grouping == "stacked" ? 1 : grouping == "percentStacked" ? 2 : 0;
            bool markers = false;
            foreach (XmlNode series in type.SelectNodes("c:ser", ns))
                markers |= Val(series, "c:marker/c:symbol", ns, "auto") != "none";
            bool exploded = type.SelectSingleNode("c:ser/c:explosion[@val!='0']", ns) != null;
            switch (type.LocalName)
            {
                case "barChart":
                case "bar3DChart":
                    bool bar = Val(type, "c:barDir", ns, "col") == "bar";
                    bool threeD = type.LocalName == "bar3DChart";
                    int shape = Array.IndexOf(new[] { "cylinder", "cone", "pyramid" }, Val(type, "c:shape", ns, "box"));
                    if (shape >= 0) return 110 + 10 * shape + (grouping == "standard" ? 6 : (bar ? 3 : 0) + stacking);
                    if (plot.SelectSingleNode("c:stockChart", ns) != null) return 102;
                    if (threeD && grouping == "standard") return 6;
                    return (bar ? 10 : 0) + (threeD ? 3 : 0) + stacking;
                case "lineChart": return 20 + (markers ? 3 : 0) + stacking;
                case "line3DChart": return 26;
                case "pieChart": return exploded ? 33 : 30;
                case "pie3DChart": return exploded ? 34 : 31;
                case "ofPieChart": return Val(type, "c:ofPieType", ns, "pie") == "bar" ? 35 : 32;
                case "doughnutChart": return exploded ? 61 : 60;
                case "areaChart": return 50 + stacking;
                case "area3DChart": return 53 + stacking;
                case "radarChart":
                    string radar = Val(type, "c:radarStyle", ns, "standard");
                    return radar == "filled" ? 72 : radar == "marker" && markers ? 71 : 70;
                case "surfaceChart": return Flag(type, "c:wireframe", ns, false) ? 83 : 82;
                case "surface3DChart": return Flag(type, "c:wireframe", ns, false) ? 81 : 80;
                case "bubbleChart": return Flag(type, "c:bubble3D", ns, false) ? 91 : 90;
                case "stockChart":
                    bool volume = plot.SelectSingleNode("c:barChart", ns) != null;
                    return (volume ? 102 : 100) + (type.SelectNodes("c:ser", ns).Count >= 4 ? 1 : 0);
                case "scatterChart":
                    string style = Val(type, "c:scatterStyle", ns, "marker");
                    bool lines = type.SelectSingleNode("c:ser/c:spPr/a:ln/a:noFill", ns) == null;
                    if (style == "smoothMarker" || style == "smooth") return markers ? 43 : 44;
                    if ((style == "lineMarker" || style == "line") && lines) return markers ? 41 : 42;
                    return 40;
                default: return 0;
            }
        }

        private static string Formula(XmlNode node, string path, XmlNamespaceManager ns)
        {
            XmlNode found = node == null ? null : node.SelectSingleNode(path, ns);
            return found == null ? "" : "=" + found.InnerText.Trim();
        }

        private static ExcelSeries ReadSeries(XmlNode node, XmlNamespaceManager ns)
        {
            ExcelSeries series = new ExcelSeries();
            series.Name = Formula(node, "c:tx/c:strRef/c:f", ns);
            if (series.Name == "")
            {
                XmlNode text = node.SelectSingleNode("c:tx/c:v", ns);
                series.Name = text == null ? "" : text.InnerText;
            }
            series.Values = Formula(node, "c:val/*/c:f", ns);
            if (series.Values == "") series.Values = Formula(node, "c:yVal/*/c:f", ns);
            ReadFill(series.Fill, node.SelectSingleNode("c:spPr", ns), ns);
            ReadLine(series.LineColor, series.LineStyle, node.SelectSingleNode("c:spPr/a:ln", ns), ns);
            string symbol = Val(node, "c:marker/c:symbol", ns, "auto");
            series.MarkerType = Array.IndexOf(new[] { "none", "square", "diamond", "triangle", "x", "star", "dot", "dash", "circle", "plus" }, symbol);
            series.MarkerSize = Int(node, "c:marker/c:size/@val", ns, 5);
            ReadFill(series.MarkerFill, node.SelectSingleNode("c:marker/c:spPr", ns), ns);
            ReadLine(series.MarkerLineColor, series.MarkerLineStyle, node.SelectSingleNode("c:marker/c:spPr/a:ln", ns), ns);
            XmlNode labels = node.SelectSingleNode("c:dLbls", ns) ?? node.SelectSingleNode("../c:dLbls", ns);
            if (labels != null && !Flag(labels, "c:delete", ns, false))
            {
                ExcelDataLabels shown = new ExcelDataLabels
                {
                    Value = Flag(labels, "c:showVal", ns, false), Percentage = Flag(labels, "c:showPercent", ns, false),
                    CategoryName = Flag(labels, "c:showCatName", ns, false), BubbleSize = Flag(labels, "c:showBubbleSize", ns, false)
                };
                if (shown.Value || shown.Percentage || shown.CategoryName || shown.BubbleSize) series.DataLabels = shown;
            }
            return series;
        }

        private static void ReadAxis(ExcelAxis axis, ExcelChartGridlines major, ExcelChartGridlines minor, XmlNode node, XmlNamespaceManager ns)
        {
            if (node == null) return;
            XmlNode title = node.SelectSingleNode("c:title", ns);
            if (title != null) ReadText(axis.Title, title, ns);
            XmlElement format = (XmlElement)node.SelectSingleNode("c:numFmt", ns);
            if (format != null && format.GetAttribute("sourceLinked") != "1") axis.NumberFormat = format.GetAttribute("formatCode");
            axis.Minimum = Number(node, "c:scaling/c:min", ns);
            axis.Maximum = Number(node, "c:scaling/c:max", ns);
            axis.MajorUnit = Number(node, "c:majorUnit", ns);
            axis.MinorUnit = Number(node, "c:minorUnit", ns);
            axis.Logarithmic = node.SelectSingleNode("c:scaling/c:logBase", ns) != null;
            axis.Reversed = Val(node, "c:scaling/c:orientation", ns, "minMax") == "maxMin";
            string[] marks = { "none", "in", "out", "cross" };
            axis.MajorTickMark = Math.Max(0, Array.IndexOf(marks, Val(node, "c:majorTickMark", ns, "out")));
            axis.MinorTickMark = Math.Max(0, Array.IndexOf(marks, Val(node, "c:minorTickMark", ns, "none")));
            axis.TickLabelPosition = Math.Max(0, Array.IndexOf(new[] { "none", "nextTo", "high", "low" }, Val(node, "c:tickLblPos", ns, "nextTo")));
            axis.CrossValue = Number(node, "c:crossesAt", ns);
            axis.MaximumCross = Val(node, "c:crosses", ns) == "max";
            axis.CrossBetweenCategories = Val(node, "c:crossBetween", ns, "between") == "between";
            ReadLine(axis.LineColor, axis.LineStyle, node.SelectSingleNode("c:spPr/a:ln", ns), ns);
            ReadBox(axis, node, ns);
            major.Visible = node.SelectSingleNode("c:majorGridlines", ns) != null;
            ReadLine(major.LineColor, major.LineStyle, node.SelectSingleNode("c:majorGridlines/c:spPr/a:ln", ns), ns);
            minor.Visible = node.SelectSingleNode("c:minorGridlines", ns) != null;
            ReadLine(minor.LineColor, minor.LineStyle, node.SelectSingleNode("c:minorGridlines/c:spPr/a:ln", ns), ns);
        }

        /// <summary>A title's text, font and fill.</summary>
        private static void ReadText(ExcelTitle title, XmlNode node, XmlNamespaceManager ns)
        {
            foreach (XmlNode paragraph in node.SelectNodes("c:tx/c:rich/a:p", ns))
            {
                if (title.Text != "") title.Text += "\\n";
                foreach (XmlNode run in paragraph.SelectNodes("a:r/a:t|a:fld/a:t", ns)) title.Text += run.InnerText;
            }
            ReadFont(title.Font, node.SelectSingleNode("c:tx/c:rich/a:p/a:pPr/a:defRPr", ns), ns);
            ReadFont(title.Font, node.SelectSingleNode("c:tx/c:rich/a:p/a:r/a:rPr", ns), ns);
            ReadBox(title, node, ns);
        }

        /// <summary>The font, fill and text angle of a part with text.</summary>
        private static void ReadBox(Drawings.AlignDrawingObject box, XmlNode node, XmlNamespaceManager ns)
        {
            ReadFont(box.Font, node.SelectSingleNode("c:txPr/a:p/a:pPr/a:defRPr", ns), ns);
            ReadFill(box.Fill, node.SelectSingleNode("c:spPr", ns), ns);
            XmlElement body = (XmlElement)node.SelectSingleNode("c:txPr/a:bodyPr", ns);
            if (body != null && body.HasAttribute("rot")) box.Alignment.TextAngle = int.Parse(body.GetAttribute("rot")) / 60000;
            if (box is ExcelChartLegend)
                ReadLine(((ExcelChartLegend)box).LineColor, ((ExcelChartLegend)box).LineStyle, node.SelectSingleNode("c:spPr/a:ln", ns), ns);
        }

        private static void ReadFont(FontFormat font, XmlNode node, XmlNamespaceManager ns)
        {
            XmlElement run = (XmlElement)node;
            if (run == null) return;
            if (run.HasAttribute("sz")) { font.Size = int.Parse(run.GetAttribute("sz")) / 100f; font.AutomaticSize = false; }
            if (run.HasAttribute("b")) { font.Bold = run.GetAttribute("b") == "1"; font.AutomaticStyle = false; }
            if (run.HasAttribute("i")) { font.Italic = run.GetAttribute("i") == "1"; font.AutomaticStyle = false; }
            if (run.HasAttribute("strike")) font.Strikethrough = run.GetAttribute("strike") != "noStrike";
            if (run.HasAttribute("u")) font.Underline = run.GetAttribute("u");
            XmlElement latin = (XmlElement)run.SelectSingleNode("a:latin", ns);
            if (latin != null)
                font.Font = latin.GetAttribute("typeface") == "+mn-lt" ? "BODY" : latin.GetAttribute("typeface") == "+mj-lt" ? "HEADINGS" : latin.GetAttribute("typeface");
            XmlNode color = run.SelectSingleNode("a:solidFill", ns);
            if (color != null) font.Foreground = Color(color, ns);
        }

        private static void ReadFill(FillFormat fill, XmlNode shape, XmlNamespaceManager ns)
        {
            if (shape == null) return;
            XmlNode solid = shape.SelectSingleNode("a:solidFill", ns), gradient = shape.SelectSingleNode("a:gradFill", ns);
            if (shape.SelectSingleNode("a:noFill", ns) != null) { fill.Automatic = false; fill.NoFill = true; }
            if (solid != null) { fill.Automatic = false; fill.SolidFill = true; fill.Background = Color(solid, ns); }
            if (gradient == null) return;
            fill.Automatic = false;
            fill.GradientFill = true;
            foreach (XmlNode stop in gradient.SelectNodes("a:gsLst/a:gs", ns))
            {
                ColorRef color = Color(stop, ns);
                fill.Stops.Add(new GradientStop { Color = color.Theme != null ? (object)color.Theme : color.Color });
            }
            XmlElement direction = (XmlElement)gradient.SelectSingleNode("a:lin", ns);
            if (direction != null) fill.GradientDirection = (int)(long.Parse(direction.GetAttribute("ang")) / 60000);
        }

        private static void ReadLine(LineColorFormat color, LineStyleFormat style, XmlNode line, XmlNamespaceManager ns)
        {
            XmlElement element = (XmlElement)line;
            if (element == null) return;
            if (element.HasAttribute("w")) style.Width = long.Parse(element.GetAttribute("w")) / 12700.0;
            if (element.HasAttribute("cmpd") && element.GetAttribute("cmpd") != "sng") style.CompoundType = element.GetAttribute("cmpd");
            style.DashType = Val(element, "a:prstDash", ns, "solid");
            XmlNode solid = element.SelectSingleNode("a:solidFill", ns);
            if (element.SelectSingleNode("a:noFill", ns) != null) { color.Automatic = false; color.NoLine = true; }
            if (solid != null) { color.Automatic = false; color.SolidLine = true; color.Line = Color(solid, ns); }
        }

        /// <summary>A DrawingML colour: an RGB value, or a theme colour with its lightness as a tint.</summary>
        private static ColorRef Color(XmlNode holder, XmlNamespaceManager ns)
        {
            XmlElement rgb = (XmlElement)holder.SelectSingleNode("a:srgbClr", ns);
            if (rgb != null) return new ColorRef(ColorTranslator.FromHtml("#" + rgb.GetAttribute("val")), null);
            XmlElement scheme = (XmlElement)holder.SelectSingleNode("a:schemeClr", ns);
            if (scheme == null) return new ColorRef();
            string name = scheme.GetAttribute("val");
            int index = Array.IndexOf(SchemeColors, name);
            if (index < 0) index = Math.Max(0, Array.IndexOf(SchemeAliases, name));
            double tint = 0;
            string lumOff = Val(scheme, "a:lumOff", ns, null), lumMod = Val(scheme, "a:lumMod", ns, null);
            if (lumOff != null) tint = int.Parse(lumOff) / 100000.0;
            else if (lumMod != null) tint = int.Parse(lumMod) / 100000.0 - 1;
            return new ColorRef(System.Drawing.Color.Empty, new ThemeColor(index, tint));
        }
    }
}
