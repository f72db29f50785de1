/*
 * Builds the workbooks the viewer tests upload, using NPOI, and saves each one to the temp folder,
 * returning its path. Create, Cell, Format and Style are small helpers the sheet builders share;
 * Cell fetches or creates a cell, so a value and a style can be set in two calls. Values, Rows,
 * Appearance, ConditionalFormats and Pictures each build one kind of sheet, in either format.
 * Charts and ChartSheet make only .xlsx files. Where NPOI does not write what is wanted, the saved
 * .xlsx is opened as a zip and its XML parts are rewritten with Read and Write, so those edits
 * come after Save.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace EasyXLSGrid.Tests
{
    /// <summary>Makes the tests' workbooks with NPOI.</summary>
    public static class Workbooks
    {
        public static IWorkbook Create(bool xlsx)
        {
            // XSSF writes the .xlsx format and HSSF the older .xls format; Save picks the
            // extension from which one it gets.
            return xlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
        }

        public static string Save(IWorkbook workbook, string name = null)
        {
            string extension = workbook is XSSFWorkbook ? ".xlsx" : ".xls";
            // Without a name, eight characters of a new GUID keep files from repeated calls apart;
            // with a name, a file already there is overwritten by File.Create.
            string path = Path.Combine(Path.GetTempPath(), (name ?? "book" + Guid.NewGuid().ToString("N").Substring(0, 8)) + extension);
            using (FileStream stream = File.Create(path)) workbook.Write(stream);
            return path;
        }

        public static ICell Cell(ISheet sheet, int row, int column)
        {
            // Fetches the row and cell when they exist and creates them otherwise, so two calls
            // for one place return the same cell.
            IRow sheetRow = sheet.GetRow(row) ?? sheet.CreateRow(row);
            return sheetRow.GetCell(column) ?? sheetRow.CreateCell(column);
        }

        public static ICellStyle Format(IWorkbook workbook, string format)
        {
            // A new style on every call, so one cell's format never reaches other cells through a
            // shared style.
            ICellStyle style = workbook.CreateCellStyle();
            style.DataFormat = workbook.CreateDataFormat().GetFormat(format);
            return style;
        }

        /// <summary>A sheet of the values the viewer formats: numbers, percentages, dates, formulas, red negatives, text.</summary>
        public static string Values(bool xlsx)
        {
            IWorkbook workbook = Create(xlsx);
            ISheet sheet = workbook.CreateSheet("Values");
            Cell(sheet, 0, 0).SetCellValue("Name");
            Cell(sheet, 0, 1).SetCellValue(1234.5);
            Cell(sheet, 0, 1).CellStyle = Format(workbook, "#,##0.00");
            Cell(sheet, 0, 2).SetCellValue(0.25);
            Cell(sheet, 0, 2).CellStyle = Format(workbook, "0%");
            // The date is stored as a number, and only its dd/mm/yyyy format marks it as a date.
            Cell(sheet, 0, 3).SetCellValue(new DateTime(2026, 3, 15));
            Cell(sheet, 0, 3).CellStyle = Format(workbook, "dd/mm/yyyy");
            // Only the formula text is stored; B2 and B3 get 1 and 2 below, so its value is
            // 1234.5*2 + 1 + 2 = 2472.
            Cell(sheet, 0, 4).SetCellFormula("B1*2+SUM(B2:B3)");
            Cell(sheet, 0, 4).CellStyle = Format(workbook, "0.0");
            Cell(sheet, 0, 5).SetCellValue(-5);
            // The section after the semicolon applies to negatives and shows them in red.
            Cell(sheet, 0, 5).CellStyle = Format(workbook, "0;[Red]-0");
            Cell(sheet, 1, 1).SetCellValue(1);
            Cell(sheet, 2, 1).SetCellValue(2);
            Cell(sheet, 2, 0).SetCellValue("hidden row");
            // Row 3 is hidden by giving it zero height.
            sheet.GetRow(2).ZeroHeight = true;
            Cell(sheet, 3, 0).SetCellValue("last");
            Cell(sheet, 3, 6).SetCellValue("hidden column");
            sheet.SetColumnHidden(6, true);
            // NPOI column widths are in 1/256 of a character, so this makes column A 20 characters
            // wide.
            sheet.SetColumnWidth(0, 20 * 256);
            sheet.GetRow(3).HeightInPoints = 30;
            return Save(workbook);
        }

        /// <summary>A sheet of the given number of rows, "row N" in column A.</summary>
        public static string Rows(int count, bool xlsx = true)
        {
            IWorkbook workbook = Create(xlsx);
            ISheet sheet = workbook.CreateSheet("Rows");
            // Row index i holds "row i+1", matching Excel's 1-based numbering; for example, index
            // 50 holds "row 51".
            for (int i = 0; i < count; i++) Cell(sheet, i, 0).SetCellValue("row " + (i + 1));
            return Save(workbook);
        }
    
        /// <summary>
        /// Every style starts from a new Arial 10 font, and the callback may change the style and
        /// the font before the font is attached to the style.
        /// </summary>
        private static ICellStyle Style(IWorkbook workbook, Action<ICellStyle, IFont> set)
        {
            ICellStyle style = workbook.CreateCellStyle();
            IFont font = workbook.CreateFont();
            font.FontName = "Arial";
            font.FontHeightInPoints = 10;
            set(style, font);
            style.SetFont(font);
            return style;
        }

        /// <summary>
        /// A sheet of cell looks: fonts, colours (a theme colour with tint in .xlsx), a fill, each border style,
        /// alignment and wrapping, a 2 x 3 merged range, a comment and a rich-text cell.
        /// </summary>
        public static string Appearance(bool xlsx)
        {
            IWorkbook workbook = Create(xlsx);
            ISheet sheet = workbook.CreateSheet("Look");
            Cell(sheet, 0, 0).SetCellValue("font");
            Cell(sheet, 0, 0).CellStyle = Style(workbook, (style, font) =>
            {
                font.FontName = "Courier New"; font.FontHeightInPoints = 14; font.IsBold = true; font.IsItalic = true;
                font.Underline = FontUnderlineType.Single; font.Color = IndexedColors.Red.Index;
            });
            Cell(sheet, 0, 1).SetCellValue("strike");
            Cell(sheet, 0, 1).CellStyle = Style(workbook, (style, font) => font.IsStrikeout = true);
            Cell(sheet, 0, 2).SetCellValue("fill");
            Cell(sheet, 0, 2).CellStyle = Style(workbook, (style, font) =>
            {
                // A solid pattern shows its foreground colour as the fill.
                style.FillPattern = FillPattern.SolidForeground; style.FillForegroundColor = IndexedColors.Yellow.Index;
            });
            Cell(sheet, 0, 3).SetCellValue("wrapped centred text");
            Cell(sheet, 0, 3).CellStyle = Style(workbook, (style, font) =>
            {
                style.WrapText = true; style.Alignment = HorizontalAlignment.Center; style.VerticalAlignment = VerticalAlignment.Top;
            });
            // Theme colours and tints exist only in the .xlsx format.
            if (xlsx)
            {
                XSSFCellStyle themed = (XSSFCellStyle)Style(workbook, (style, font) => { });
                XSSFFont themeFont = (XSSFFont)workbook.CreateFont();
                // Theme colour 4, lightened by a tint of 0.4 set on the font's underlying colour
                // element.
                themeFont.SetThemeColor(4);
                themeFont.GetCTFont().GetColorArray(0).tint = 0.4;
                // The tint is written out only when it is marked as specified.
                themeFont.GetCTFont().GetColorArray(0).tintSpecified = true;
                themeFont.SetScheme(FontScheme.MINOR);
                themed.SetFont(themeFont);
                Cell(sheet, 0, 4).SetCellValue("theme");
                Cell(sheet, 0, 4).CellStyle = themed;
            }
            // All border styles in the enum's order; the loop starts at 1, leaving out the first
            // value.
            BorderStyle[] borders = (BorderStyle[])Enum.GetValues(typeof(BorderStyle));
            for (int i = 1; i < borders.Length; i++)
            {
                BorderStyle border = borders[i];
                // Each border style goes on row 2*i, so the bordered cells are one empty row
                // apart, and each cell is named after its style.
                Cell(sheet, 2 * i, 1).SetCellValue(border.ToString());
                Cell(sheet, 2 * i, 1).CellStyle = Style(workbook, (style, font) =>
                {
                    style.BorderLeft = style.BorderRight = style.BorderTop = style.BorderBottom = border;
                    style.LeftBorderColor = style.RightBorderColor = style.TopBorderColor = style.BottomBorderColor = IndexedColors.Blue.Index;
                    // as other programs write it: the format names its border without applyBorder
                    if (xlsx) ((XSSFCellStyle)style).GetCoreXf().applyBorder = false;
                });
            }
            Cell(sheet, 30, 0).SetCellValue("merged");
            // Rows 31 and 32 by columns A to C, with the text in the top-left cell.
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(30, 31, 0, 2));
            IDrawing drawing = sheet.CreateDrawingPatriarch();
            IComment comment = drawing.CreateCellComment(workbook.GetCreationHelper().CreateClientAnchor());
            IRichTextString note = workbook.GetCreationHelper().CreateRichTextString("a note");
            IFont noteFont = workbook.CreateFont();
            noteFont.FontName = "Arial'><i>";
            note.ApplyFont(noteFont);
            comment.String = note;
            Cell(sheet, 33, 0).SetCellValue("commented");
            Cell(sheet, 33, 0).CellComment = comment;
            IRichTextString rich = workbook.GetCreationHelper().CreateRichTextString("red blue");
            IFont red = workbook.CreateFont(), blue = workbook.CreateFont();
            red.FontHeightInPoints = blue.FontHeightInPoints = 11;
            red.Color = IndexedColors.Red.Index;
            blue.Color = IndexedColors.Blue.Index;
            blue.IsBold = true;
            // Characters 0 to 2 ("red") take the red font and 4 to 7 ("blue") the bold blue one;
            // the end index is exclusive, so the space keeps the default.
            rich.ApplyFont(0, 3, red);
            rich.ApplyFont(4, 8, blue);
            Cell(sheet, 34, 0).SetCellValue(rich);
            // Two filled cells side by side in row 37, each with a right and a bottom border.
            for (int column = 0; column < 2; column++)
            {
                Cell(sheet, 36, column).SetCellValue("filled " + column);
                Cell(sheet, 36, column).CellStyle = Style(workbook, (style, font) =>
                {
                    style.FillPattern = FillPattern.SolidForeground; style.FillForegroundColor = IndexedColors.LightGreen.Index;
                    style.BorderRight = style.BorderBottom = BorderStyle.Thin;
                });
            }
            return Save(workbook);
        }
    
        /// <summary>
        /// Values 5, 10 and 15 in B2:J4 (a column a rule) under headers; K1 holds 10. Rules: between 6 and 12, not between,
        /// equal 10, not equal, greater than, less than, greater or equal to $K$1, less or equal, and the formulas $B2>7 and $B2<7 over J2:J4.
        /// Each colours the matching cells red, bold and blue, with a bottom border.
        /// </summary>
        public static string ConditionalFormats(bool xlsx)
        {
            IWorkbook workbook = Create(xlsx);
            ISheet sheet = workbook.CreateSheet("Rules");
            Cell(sheet, 0, 0).SetCellValue("Rules");
            // K1 holds 10, which the GreaterThanOrEqual rule reads through $K$1.
            Cell(sheet, 0, 10).SetCellValue(10);
            double[] values = { 5, 10, 15 };
            // Columns B to J, rows 2 to 4, each column holding 5, 10 and 15 from top to bottom.
            for (int column = 1; column <= 9; column++)
                for (int row = 1; row <= 3; row++)
                    Cell(sheet, row, column).SetCellValue(values[row - 1]);
            ISheetConditionalFormatting formats = sheet.SheetConditionalFormatting;
            IConditionalFormattingRule[] rules =
            {
                formats.CreateConditionalFormattingRule(ComparisonOperator.Between, "6", "12"),
                formats.CreateConditionalFormattingRule(ComparisonOperator.NotBetween, "6", "12"),
                formats.CreateConditionalFormattingRule(ComparisonOperator.Equal, "10"),
                formats.CreateConditionalFormattingRule(ComparisonOperator.NotEqual, "10"),
                formats.CreateConditionalFormattingRule(ComparisonOperator.GreaterThan, "10"),
                formats.CreateConditionalFormattingRule(ComparisonOperator.LessThan, "10"),
                formats.CreateConditionalFormattingRule(ComparisonOperator.GreaterThanOrEqual, "$K$1"),
                formats.CreateConditionalFormattingRule(ComparisonOperator.LessThanOrEqual, "10"),
                formats.CreateConditionalFormattingRule("$B2>7"),
                formats.CreateConditionalFormattingRule("$B2<7")
            };
            // Every rule gets the same red fill, bold blue font and green bottom border, so a
            // match looks the same whichever rule made it.
            for (int i = 0; i < rules.Length; i++)
            {
                IPatternFormatting fill = rules[i].CreatePatternFormatting();
                fill.FillBackgroundColor = IndexedColors.Red.Index;
                fill.FillPattern = FillPattern.SolidForeground;
                IFontFormatting font = rules[i].CreateFontFormatting();
                // Italic off, bold on.
                font.SetFontStyle(false, true);
                font.FontColorIndex = IndexedColors.Blue.Index;
                IBorderFormatting border = rules[i].CreateBorderFormatting();
                border.BorderBottom = BorderStyle.Thin;
                border.BottomBorderColor = IndexedColors.Green.Index;
            }
            // Rule i goes to column i+1; for example, rule 0, between 6 and 12, covers B2:B4,
            // where only the 10 matches.
            for (int i = 0; i < 8; i++)
                formats.AddConditionalFormatting(new[] { new NPOI.SS.Util.CellRangeAddress(1, 3, i + 1, i + 1) }, rules[i]);
            // the two formula rules share the range J2:J4
            formats.AddConditionalFormatting(new[] { new NPOI.SS.Util.CellRangeAddress(1, 3, 9, 9) }, rules[8], rules[9]);
            return Save(workbook);
        }
    
        private static byte[] Picture(System.Drawing.Imaging.ImageFormat format, System.Drawing.Color color)
        {
            // A 40 by 30 pixel bitmap cleared to one colour and encoded in the given format.
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(40, 30))
            using (MemoryStream stream = new MemoryStream())
            {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap)) graphics.Clear(color);
                bitmap.Save(stream, format);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A PNG picture over B2:C5 and a JPEG one over E3:F6, with a few values; PNG pictures at K20 and H1, out of A1:H10.
        /// In the .xlsx the first is anchored at its point of the sheet and the second at one cell, each with its size.
        /// </summary>
        public static string Pictures(bool xlsx)
        {
            IWorkbook workbook = Create(xlsx);
            ISheet sheet = workbook.CreateSheet("Pictures");
            for (int row = 0; row < 10; row++) Cell(sheet, row, 0).SetCellValue("row " + (row + 1));
            IDrawing drawing = sheet.CreateDrawingPatriarch();
            // AddPicture returns the picture's index in the workbook, which CreatePicture uses
            // below.
            int png = workbook.AddPicture(Picture(System.Drawing.Imaging.ImageFormat.Png, System.Drawing.Color.Red), PictureType.PNG);
            int jpeg = workbook.AddPicture(Picture(System.Drawing.Imaging.ImageFormat.Jpeg, System.Drawing.Color.Blue), PictureType.JPEG);
            // the last starts in H1 past the middle of the cell, so it counts as in I1, out of the range too
            int[][] places = { new[] { 1, 1, 3, 5, png }, new[] { 4, 2, 6, 6, jpeg }, new[] { 10, 19, 12, 22, png }, new[] { 7, 0, 9, 3, png } };
            // Each place gives from-column, from-row, to-column and to-row, all zero-based, then
            // the picture's index.
            foreach (int[] place in places)
            {
                IClientAnchor anchor = workbook.GetCreationHelper().CreateClientAnchor();
                anchor.Col1 = place[0]; anchor.Row1 = place[1]; anchor.Col2 = place[2]; anchor.Row2 = place[3];
                // Only the H1 picture gets an offset into its first cell: in the .xlsx it is 40
                // pixels at 9525 EMUs each, and in the .xls it is 640 of the 1024 units HSSF
                // divides a cell's width into.
                if (place[0] == 7) anchor.Dx1 = xlsx ? 40 * 9525 : 640;
                drawing.CreatePicture(anchor, place[4]);
            }
            string path = Save(workbook);
            if (xlsx)
                using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.Open(path, System.IO.Compression.ZipArchiveMode.Update))
                {
                    // 2 columns of 61 pixels and 4 rows of 20 pixels; column A and row 1 before the first picture
                    const string size = "<xdr:ext cx=\"1162050\" cy=\"762000\"/>";
                    // Group 1 keeps the from element, and group 2 keeps what follows the to
                    // element, which is the picture itself.
                    Regex anchor = new Regex("<xdr:twoCellAnchor[^>]*>(<xdr:from>.*?</xdr:from>)<xdr:to>.*?</xdr:to>(.*?)</xdr:twoCellAnchor>");
                    // The first anchor becomes absolute. At 9525 EMUs a pixel, x 581025 is one
                    // 61-pixel column and y 190500 is one 20-pixel row, and the size 1162050 by
                    // 762000 is 122 by 80 pixels.
                    string xml = anchor.Replace(Read(zip, "xl/drawings/drawing1.xml"), match => "<xdr:absoluteAnchor><xdr:pos x=\"581025\" y=\"190500\"/>" +
                        size + match.Groups[2].Value + "</xdr:absoluteAnchor>", 1);
                    // Run again on the result, the first twoCellAnchor left is the JPEG's; it
                    // keeps its from cell and takes the fixed size in place of a to cell.
                    Write(zip, "xl/drawings/drawing1.xml", anchor.Replace(xml, match => "<xdr:oneCellAnchor>" + match.Groups[1].Value + size +
                        match.Groups[2].Value + "</xdr:oneCellAnchor>", 1));
                }
            return path;
        }
    
        /// <summary>
        /// The chart part's XML, with {0} for the title and {1} for the plot contents; the legend
        /// sits on the right.
        /// </summary>
        private const string ChartSpace = "<c:chartSpace xmlns:c=\"http://schemas.openxmlformats.org/drawingml/2006/chart\" " +
            "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"><c:chart>{0}<c:plotArea><c:layout/>{1}</c:plotArea>" +
            "<c:legend><c:legendPos val=\"r\"/></c:legend><c:plotVisOnly val=\"1\"/></c:chart></c:chartSpace>";
        /// <summary>
        /// A category axis at the bottom and a value axis on the left, with ids 1 and 2, each
        /// crossing the other; the bar and line charts refer to these ids.
        /// </summary>
        private const string Axes = "<c:catAx><c:axId val=\"1\"/><c:scaling><c:orientation val=\"minMax\"/></c:scaling><c:axPos val=\"b\"/>" +
            "<c:crossAx val=\"2\"/></c:catAx><c:valAx><c:axId val=\"2\"/><c:scaling><c:orientation val=\"minMax\"/></c:scaling>" +
            "<c:axPos val=\"l\"/><c:majorGridlines/><c:crossAx val=\"1\"/></c:valAx>";

        private static string Title(string text)
        {
            // The text goes in without escaping, so a title must be plain text.
            return "<c:title><c:tx><c:rich><a:bodyPr/><a:p><a:r><a:t>" + text + "</a:t></a:r></a:p></c:rich></c:tx></c:title>";
        }

        private static string Series(int index, string column, string marker = "")
        {
            // The series name is the header in row 1 of the column, and its values are rows 2 to 6
            // of that column against the months in A2:A6; for example, column B gives
            // Data!$B$2:$B$6.
            return "<c:ser><c:idx val=\"" + index + "\"/><c:order val=\"" + index + "\"/><c:tx><c:strRef><c:f>Data!$" + column + "$1</c:f></c:strRef></c:tx>" +
                marker + "<c:cat><c:strRef><c:f>Data!$A$2:$A$6</c:f></c:strRef></c:cat><c:val><c:numRef><c:f>Data!$" + column + "$2:$" + column + "$6</c:f></c:numRef></c:val></c:ser>";
        }

        /// <summary>
        /// Months and their sales and costs in A1:C6 of sheet "Data", with a clustered column chart over E2:K14, a line chart with markers
        /// over E16:K28, a pie chart over M2:R14, and a column chart over T30:X40, out of A1:R29.
        /// </summary>
        public static string Charts()
        {
            XSSFWorkbook workbook = new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("Data");
            string[] months = { "Month", "Jan", "Feb", "Mar", "Apr", "May" };
            double[] sales = { 10, 40, 25, 55, 30 }, costs = { 5, 15, 20, 10, 25 };
            for (int row = 0; row < 6; row++)
            {
                Cell(sheet, row, 0).SetCellValue(months[row]);
                // Row 1 holds the headers that the series take their names from.
                if (row == 0) { Cell(sheet, 0, 1).SetCellValue("Sales"); Cell(sheet, 0, 2).SetCellValue("Costs"); continue; }
                Cell(sheet, row, 1).SetCellValue(sales[row - 1]);
                Cell(sheet, row, 2).SetCellValue(costs[row - 1]);
            }
            string[] charts =
            {
                string.Format(ChartSpace, Title("Sales and costs"), "<c:barChart><c:barDir val=\"col\"/><c:grouping val=\"clustered\"/>" +
                    Series(0, "B") + Series(1, "C") + "<c:axId val=\"1\"/><c:axId val=\"2\"/></c:barChart>" + Axes),
                string.Format(ChartSpace, Title("Sales trend"), "<c:lineChart><c:grouping val=\"standard\"/>" +
                    Series(0, "B", "<c:marker><c:symbol val=\"circle\"/><c:size val=\"6\"/></c:marker>") +
                    "<c:marker val=\"1\"/><c:axId val=\"1\"/><c:axId val=\"2\"/></c:lineChart>" + Axes),
                string.Format(ChartSpace, Title("Sales share"), "<c:pieChart><c:varyColors val=\"1\"/>" + Series(0, "B") +
                    "<c:firstSliceAng val=\"0\"/></c:pieChart>"),
                string.Format(ChartSpace, Title("Outside"), "<c:barChart><c:barDir val=\"col\"/><c:grouping val=\"clustered\"/>" +
                    Series(0, "C") + "<c:axId val=\"1\"/><c:axId val=\"2\"/></c:barChart>" + Axes)
            };
            // From column, from row, to column, to row, all zero-based; for example, the first
            // chart runs from E2 to column index 11 and row index 14.
            int[][] places = { new[] { 4, 1, 11, 14 }, new[] { 4, 15, 11, 28 }, new[] { 12, 1, 18, 14 }, new[] { 19, 29, 24, 40 } };
            XSSFDrawing drawing = (XSSFDrawing)sheet.CreateDrawingPatriarch();
            foreach (int[] place in places)
                drawing.CreateChart(new XSSFClientAnchor(0, 0, 0, 0, place[0], place[1], place[2], place[3]));
            string path = Save(workbook);
            using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.Open(path, System.IO.Compression.ZipArchiveMode.Update))
                for (int i = 0; i < charts.Length; i++)
                {
                    // Expects the parts to be named chart1.xml to chart4.xml in the order the
                    // anchors were created, so chart i+1 gets charts[i].
                    zip.GetEntry("xl/charts/chart" + (i + 1) + ".xml").Delete();
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry("xl/charts/chart" + (i + 1) + ".xml").Open()))
                        writer.Write(charts[i]);
                }
            return path;
        }
    
        public static void Write(System.IO.Compression.ZipArchive zip, string name, string text)
        {
            // A zip archive can hold two entries with one name, so the old entry is deleted before
            // the new one is created.
            System.IO.Compression.ZipArchiveEntry old = zip.GetEntry(name);
            if (old != null) old.Delete();
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open())) writer.Write(text);
        }

        public static string Read(System.IO.Compression.ZipArchive zip, string name)
        {
            using (StreamReader reader = new StreamReader(zip.GetEntry(name).Open())) return reader.ReadToEnd();
        }

        /// <summary>
        /// The workbook of Charts with a second sheet, "Chart sheet", that is a chart sheet holding a column chart of the costs;
        /// its drawing gives it no size, as openpyxl writes it.
        /// </summary>
        public static string ChartSheet()
        {
            // Starts from the Charts workbook and adds the chart sheet's parts to its zip.
            string path = Charts();
            const string relationships = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            const string package = "http://schemas.openxmlformats.org/package/2006/relationships";
            using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.Open(path, System.IO.Compression.ZipArchiveMode.Update))
            {
                Write(zip, "xl/charts/chart9.xml", string.Format(ChartSpace, Title("Costs"), "<c:barChart><c:barDir val=\"col\"/><c:grouping val=\"clustered\"/>" +
                    Series(0, "C") + "<c:axId val=\"1\"/><c:axId val=\"2\"/></c:barChart>" + Axes));
                // An absolute anchor at 0,0 with zero extent, so the drawing gives the chart no
                // size.
                Write(zip, "xl/drawings/drawing9.xml", "<xdr:wsDr xmlns:xdr=\"http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing\" " +
                    "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"><xdr:absoluteAnchor><xdr:pos x=\"0\" y=\"0\"/>" +
                    "<xdr:ext cx=\"0\" cy=\"0\"/><xdr:graphicFrame><xdr:nvGraphicFramePr><xdr:cNvPr id=\"2\" name=\"Chart 1\"/><xdr:cNvGraphicFramePr/>" +
                    "</xdr:nvGraphicFramePr><xdr:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"0\" cy=\"0\"/></xdr:xfrm><a:graphic><a:graphicData " +
                    "uri=\"http://schemas.openxmlformats.org/drawingml/2006/chart\"><c:chart xmlns:c=\"http://schemas.openxmlformats.org/drawingml/2006/chart\" " +
                    "xmlns:r=\"" + relationships + "\" r:id=\"rId1\"/></a:graphicData></a:graphic></xdr:graphicFrame><xdr:clientData/></xdr:absoluteAnchor></xdr:wsDr>");
                Write(zip, "xl/drawings/_rels/drawing9.xml.rels", "<Relationships xmlns=\"" + package + "\"><Relationship Id=\"rId1\" " +
                    "Type=\"" + relationships + "/chart\" Target=\"../charts/chart9.xml\"/></Relationships>");
                // The chart sheet holds only a view and its drawing relationship.
                Write(zip, "xl/chartsheets/sheet9.xml", "<chartsheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" " +
                    "xmlns:r=\"" + relationships + "\"><sheetViews><sheetView workbookViewId=\"0\"/></sheetViews><drawing r:id=\"rId1\"/></chartsheet>");
                Write(zip, "xl/chartsheets/_rels/sheet9.xml.rels", "<Relationships xmlns=\"" + package + "\"><Relationship Id=\"rId1\" " +
                    "Type=\"" + relationships + "/drawing\" Target=\"../drawings/drawing9.xml\"/></Relationships>");
                // Each new part gets a content type override, which the package needs to recognise
                // the part.
                Write(zip, "[Content_Types].xml", Read(zip, "[Content_Types].xml").Replace("</Types>",
                    "<Override PartName=\"/xl/chartsheets/sheet9.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml\"/>" +
                    "<Override PartName=\"/xl/drawings/drawing9.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.drawing+xml\"/>" +
                    "<Override PartName=\"/xl/charts/chart9.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.drawingml.chart+xml\"/></Types>"));
                // Links the workbook to the new chart sheet as rId99.
                Write(zip, "xl/_rels/workbook.xml.rels", Read(zip, "xl/_rels/workbook.xml.rels").Replace("</Relationships>",
                    "<Relationship Id=\"rId99\" Type=\"" + relationships + "/chartsheet\" Target=\"chartsheets/sheet9.xml\"/></Relationships>"));
                // The sheet element goes just before the end of the sheets list, whether that list
                // is written with a prefix or not, and points to the chart sheet through rId99.
                Write(zip, "xl/workbook.xml", Regex.Replace(Read(zip, "xl/workbook.xml"), "</sheets>|</x:sheets>",
                    match => "<sheet xmlns:r=\"" + relationships + "\" name=\"Chart sheet\" sheetId=\"9\" r:id=\"rId99\"/>" + match.Value));
            }
            return path;
        }
    }
}
