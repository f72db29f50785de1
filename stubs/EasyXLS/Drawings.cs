// Stand-in for the EasyXLS library (not served by any registry): drawing objects of a sheet,
// their anchors and pictures, read through NPOI. Only the members the site calls.
using System;
using System.Collections.Generic;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using EasyXLS.Charts;
using EasyXLS.Drawings.Formatting;

namespace EasyXLS.Drawings
{
    /// <summary>A drawing object's place on the sheet: its top left cell, the offsets in it and its size, in pixels.</summary>
    public class DrawingObject
    {
        internal int Column, Row, HorizontalOffset, VerticalOffset, Width = 480, Height = 288;

        internal void Place(ISheet sheet, IClientAnchor anchor)
        {
            bool xlsx = anchor is XSSFClientAnchor;
            Column = anchor.Col1;
            Row = anchor.Row1;
            HorizontalOffset = xlsx ? anchor.Dx1 / 9525 : anchor.Dx1 * ColumnWidth(sheet, anchor.Col1) / 1024;
            VerticalOffset = xlsx ? anchor.Dy1 / 9525 : anchor.Dy1 * RowHeight(sheet, anchor.Row1) / 256;
            int right = xlsx ? anchor.Dx2 / 9525 : anchor.Dx2 * ColumnWidth(sheet, anchor.Col2) / 1024;
            int bottom = xlsx ? anchor.Dy2 / 9525 : anchor.Dy2 * RowHeight(sheet, anchor.Row2) / 256;
            int width = right - HorizontalOffset, height = bottom - VerticalOffset;
            for (int c = anchor.Col1; c < anchor.Col2; c++) width += ColumnWidth(sheet, c);
            for (int r = anchor.Row1; r < anchor.Row2; r++) height += RowHeight(sheet, r);
            Resize(width, height);
        }

        /// <summary>Gives the object its size in pixels; a size of nothing keeps the default size.</summary>
        internal void Resize(int width, int height)
        {
            if (width <= 0 || height <= 0) return;
            Width = width;
            Height = height;
        }

        /// <summary>Places the object at a point of the sheet, in pixels from the sheet's top left corner.</summary>
        internal void PlaceAt(ISheet sheet, int x, int y)
        {
            for (Column = 0; x >= ColumnWidth(sheet, Column); Column++) x -= ColumnWidth(sheet, Column);
            for (Row = 0; y >= RowHeight(sheet, Row); Row++) y -= RowHeight(sheet, Row);
            HorizontalOffset = x;
            VerticalOffset = y;
        }

        /// <summary>A column's width in pixels.</summary>
        internal static int ColumnWidth(ISheet sheet, int column)
        {
            return (int)Math.Truncate(sheet.GetColumnWidth(column) / 256.0 * 7 + 5 + 0.5);
        }

        /// <summary>A row's height in pixels.</summary>
        internal static int RowHeight(ISheet sheet, int row)
        {
            IRow sheetRow = sheet.GetRow(row);
            float points = sheetRow == null ? sheet.DefaultRowHeightInPoints : sheetRow.HeightInPoints;
            return (int)Math.Round(points * 96 / 72);
        }

        public int getLeftUpperCornerColumn() { return Column; }
        public int getLeftUpperCornerRow() { return Row; }
        public int getHorizontalOffset() { return HorizontalOffset; }
        public int getVerticalOffset() { return VerticalOffset; }
        public int getWidth() { return Width; }
        public int getHeight() { return Height; }
    }

    /// <summary>A chart part with text: its font, alignment and fill.</summary>
    public class AlignDrawingObject
    {
        internal FontFormat Font = new FontFormat();
        internal AlignmentFormat Alignment = new AlignmentFormat();
        internal FillFormat Fill = new FillFormat();

        public FontFormat getFontFormat() { return Font; }
        public AlignmentFormat getAlignmentFormat() { return Alignment; }
        public FillFormat getFillFormat() { return Fill; }
    }

    public class ExcelImage : DrawingObject
    {
        private byte[] _bytes;

        /// <summary>The pictures of the sheet's drawing, with their anchors.</summary>
        internal static List<ExcelImage> Read(ExcelSheet sheet)
        {
            List<ExcelImage> images = new List<ExcelImage>();
            if (sheet.Sheet is XSSFSheet)
            {
                XSSFDrawing drawing = ((XSSFSheet)sheet.Sheet).GetDrawingPatriarch();
                if (drawing != null) ChartXml.ReadPictures(sheet.Sheet, drawing, images);
            }
            else if (sheet.Sheet is HSSFSheet)
            {
                HSSFPatriarch patriarch = (HSSFPatriarch)((HSSFSheet)sheet.Sheet).DrawingPatriarch;
                if (patriarch != null)
                    foreach (HSSFShape shape in patriarch.Children)
                        if (shape is HSSFPicture && shape.Anchor is HSSFClientAnchor)
                        {
                            ExcelImage image = new ExcelImage(((HSSFPicture)shape).PictureData.Data);
                            image.Place(sheet.Sheet, (HSSFClientAnchor)shape.Anchor);
                            images.Add(image);
                        }
            }
            return images;
        }

        internal ExcelImage(byte[] bytes)
        {
            _bytes = bytes;
        }

        /// <summary>"" for a picture stored in the workbook.</summary>
        public string getImagePath() { return ""; }

        public byte[] getImageBytes() { return _bytes; }
    }
}
