/*
 * Holds the formatting of one spreadsheet cell (an EasyXLS style, data type, pixel width and
 * height, auto-size flag, red-format flag, pattern and font colours, comment and HTML text) and
 * decides whether a style shows anything visible. Instances are filled either by a constructor or
 * by PopulateValues, which lets one object be refilled. The grid page reads XlsWidth from the
 * first row of its styles table for column widths and XlsHeight from the first column for row
 * heights, both as pixels. IsEmptyStyleCell is static and checks its checks in a fixed order,
 * returning at the first visible feature.
 */
using System.Web;
using System.Drawing;
using EasyXLS;
using EasyXLS.Drawings;

namespace EasyXLSDemoApp.EasyXLSGrid
{
    /// <summary>
    /// Summary description for CellStyleData
    /// </summary>
    public class CellStyleData
    {
        /// <summary>
        /// When this stays null, IsEmptyStyleCell reports the cell as empty without checking
        /// anything else.
        /// </summary>
        private ExcelStyle _xlsStyle = null;
        private string _xlsDataType = "";
        private int _xlsWidth = 0;
        /// <summary>
        /// Both constructors keep this default of true unless a caller passes false.
        /// </summary>
        private bool _xlsAutoSizeHeight = true;
        private int _xlsHeight = 0;
        private bool _formatRed = false;
        /// <summary>
        /// Left unset this is the default Color, with all four channels zero, which
        /// IsEmptyStyleCell treats as no pattern.
        /// </summary>
        private Color _patternColor;
        /// <summary>
        /// No constructor or PopulateValues sets this, and IsEmptyStyleCell never reads it, so font
        /// colour alone never makes a style non-empty.
        /// </summary>
        private System.Drawing.Color _fontColor = new System.Drawing.Color();
        private ExcelComment _xlsComments = null;
        private string _htmlValues = "";

        public ExcelStyle XlsStyle
        {
            get { return _xlsStyle; }
            set { _xlsStyle = value; }
        }

        public string XlsDataType
        {
            get { return _xlsDataType; }
            set { _xlsDataType = value; }
        }

        /// <summary>
        /// The grid page uses this directly as a column's pixel width.
        /// </summary>
        public int XlsWidth
        {
            get { return _xlsWidth; }
            set { _xlsWidth = value; }
        }

        public bool XlsAutoSizeHeight
        {
            get { return _xlsAutoSizeHeight; }
            set { _xlsAutoSizeHeight = value; }
        }

        /// <summary>
        /// The grid page uses this directly as a row's pixel height.
        /// </summary>
        public int XlsHeight
        {
            get { return _xlsHeight; }
            set { _xlsHeight = value; }
        }

        public bool IsFormatRed
        {
            get { return _formatRed; }
            set { _formatRed = value; }
        }

        public Color PatternColor
        {
            get { return _patternColor; }
            set { _patternColor = value; }
        }

        public Color FontColor
        {
            get { return _fontColor; }
            set { _fontColor = value; }
        }

        public ExcelComment XlsComments
        {
            get { return _xlsComments; }
            set { _xlsComments = value; }
        }

        public string HtmlValue
        {
            get { return _htmlValues; }
            set { _htmlValues = value; }
        }

        /// <summary>
        /// This constructor leaves IsFormatRed false and PatternColor at its default; use
        /// PopulateValues to set those.
        /// </summary>
        public CellStyleData(ExcelStyle xlsStyle, string xlsDataType, int xlsWidth, bool xlsAutoSizeHeight
            , int xlsHeight, ExcelComment xlsComment, string htmlValue)
        {
            XlsStyle = xlsStyle;
            XlsDataType = xlsDataType;
            XlsWidth = xlsWidth;
            XlsAutoSizeHeight = xlsAutoSizeHeight;
            XlsHeight = xlsHeight;
            XlsComments = xlsComment;
            HtmlValue = htmlValue;
        }

        /// <summary>
        /// Comment and HtmlValue are not touched here and keep their field initializer values, null
        /// and the empty string.
        /// </summary>
        public CellStyleData()
        {
            XlsStyle = null;
            XlsDataType = "";
            XlsWidth = 0;
            XlsAutoSizeHeight = true;
            XlsHeight = 0;
        }

        /// <summary>
        /// Overwrites every field except FontColor, so a reused instance carries no earlier values
        /// apart from that colour.
        /// </summary>
        public void PopulateValues(ExcelStyle xlsStyle, string xlsDataType, int xlsWidth, bool xlsAutoSizeHeight, int xlsHeight, bool numericFormatRed, Color patternCol, ExcelComment xlsComment, string htmlValue)
        {
            XlsStyle = xlsStyle;
            XlsDataType = xlsDataType;
            XlsWidth = xlsWidth;
            XlsAutoSizeHeight = xlsAutoSizeHeight;
            XlsHeight = xlsHeight;
            IsFormatRed = numericFormatRed;
            PatternColor = patternCol;
            XlsComments = xlsComment;
            HtmlValue = htmlValue;
        }

        /// <summary>
        /// This method checks if the received style can be considered empty. This really helps when applying it.
        /// </summary>
        /// <param name="cellStyle">A CellStyleData object that we need to verify if it is considered EMPTy.</param>
        /// <returns>A boolean object with the result.</returns>
        public static bool IsEmptyStyleCell(CellStyleData cellStyle)
        {
            // cellStyle itself must not be null, since its XlsStyle is read before any check.
            bool isEmpty = true;

            //style of the object is empty if this statement if true.
            if (cellStyle.XlsStyle != null)
            {
                ExcelStyle xlsStyle = cellStyle.XlsStyle.Clone();

                //verify all border colors if one is not empty, then i stop and return.
                if (xlsStyle.getLeftColor_Border().A != 0 || xlsStyle.getLeftColor_Border().R != 0 ||
                    xlsStyle.getLeftColor_Border().G != 0 || xlsStyle.getLeftColor_Border().B != 0)
                {
                    // Any non-zero channel counts, alpha included, so an opaque black left border
                    // with ARGB 255,0,0,0 already makes the style non-empty.
                    isEmpty = false;
                    return (isEmpty);
                }

                // Same test as the left border, applied to the right border.
                if (xlsStyle.getRightColor_Border().A != 0 || xlsStyle.getRightColor_Border().R != 0 ||
                   xlsStyle.getRightColor_Border().G != 0 || xlsStyle.getRightColor_Border().B != 0)
                {
                    isEmpty = false;
                    return (isEmpty);
                }

                if (xlsStyle.getTopColor_Border().A != 0 || xlsStyle.getTopColor_Border().R != 0 ||
                   xlsStyle.getTopColor_Border().G != 0 || xlsStyle.getTopColor_Border().B != 0)
                {
                    isEmpty = false;
                    return (isEmpty);
                }

                if (xlsStyle.getBottomColor_Border().A != 0 || xlsStyle.getBottomColor_Border().R != 0 ||
                   xlsStyle.getBottomColor_Border().G != 0 || xlsStyle.getBottomColor_Border().B != 0)
                {
                    isEmpty = false;
                    return (isEmpty);
                }

                //verify if cell is Merged
                if (xlsStyle.IsMergeCell())
                {
                    // A merged cell counts as non-empty even when it has no border or fill
                    // colours.
                    isEmpty = false;
                    return (isEmpty);
                }

                //finaly verify if the style has a background set or a pattern.
                if (xlsStyle.getBackground().A != 0 || xlsStyle.getBackground().R != 0 ||
                  xlsStyle.getBackground().G != 0 || xlsStyle.getBackground().B != 0)
                {
                    // Background colour uses the same rule as the borders: any non-zero channel
                    // counts as set.
                    isEmpty = false;
                    return (isEmpty);
                }

                // The pattern colour comes from this object rather than from the ExcelStyle, so a
                // colour given to PopulateValues counts even when the style itself has none.
                if (cellStyle.PatternColor.A != 0 || cellStyle.PatternColor.R != 0 ||
                 cellStyle.PatternColor.G != 0 || cellStyle.PatternColor.B != 0)
                {
                    isEmpty = false;
                    return (isEmpty);
                }
            }

            // Reached when XlsStyle is null or every check found zero; data type, sizes, comment
            // and HTML value never affect the result.
            return (isEmpty);
        }
    }
}
