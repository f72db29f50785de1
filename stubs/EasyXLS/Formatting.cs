// Stand-in for the EasyXLS library (not served by any registry): the formats of a chart's parts
// (font, line, fill, alignment). "Automatic" wherever the file sets nothing. Only the members the site calls.
using System.Collections.Generic;
using System.Drawing;
using EasyXLS.Themes;

namespace EasyXLS.Drawings.Formatting
{
    public class FontFormat
    {
        internal string Font = "BODY";
        internal ColorRef Foreground;
        internal float Size = 10;
        internal bool Bold, Italic, Strikethrough, AutomaticSize = true, AutomaticStyle = true;
        internal string Underline = "none";

        public string getFont() { return Font; }
        public Color getForeground() { return Foreground.Color; }
        public ThemeColor getForegroundThemeColor() { return Foreground.Theme; }
        public float getFontSize() { return Size; }
        public bool IsBold() { return Bold; }
        public bool IsItalic() { return Italic; }
        public bool IsStrikethrough() { return Strikethrough; }
        public string getUnderlineStyle() { return Underline; }
        public bool IsAutomaticFontSize() { return AutomaticSize; }
        public bool IsAutomaticFontStyle() { return AutomaticStyle; }
    }

    public class LineColorFormat
    {
        internal bool Automatic = true, NoLine, SolidLine;
        internal ColorRef Line;

        public bool IsAutomatic() { return Automatic; }
        public bool IsNoLine() { return NoLine; }
        public bool IsSolidLine() { return SolidLine; }
        public Color getLineColor() { return Line.Color; }
        public ThemeColor getLineThemeColor() { return Line.Theme; }
    }

    public class LineStyleFormat
    {
        internal double Width;
        internal string DashType = "solid";
        internal string CompoundType = "none";

        public double getWidth() { return Width; }
        public string getDashType() { return DashType; }
        public string getCompoundType() { return CompoundType; }
    }

    public class FillFormat
    {
        internal bool Automatic = true, NoFill, SolidFill, GradientFill;
        internal ColorRef Background;
        internal List<GradientStop> Stops = new List<GradientStop>();
        internal int GradientDirection;

        public bool IsAutomatic() { return Automatic; }
        public bool IsNoFill() { return NoFill; }
        public bool IsSolidFill() { return SolidFill; }
        public bool IsGradientFill() { return GradientFill; }
        public Color getBackground() { return Background.Color; }
        public ThemeColor getBackgroundThemeColor() { return Background.Theme; }
        public int GradientStopCount() { return Stops.Count; }
        public GradientStop getGradientStopAt(int index) { return Stops[index]; }
        public int getGradientDirection() { return GradientDirection; }
    }

    public class GradientStop
    {
        /// <summary>The stop's colour: a ThemeColor or a System.Drawing.Color.</summary>
        public object Color;
    }

    public class AlignmentFormat
    {
        internal string Horizontal = "center";
        internal string Vertical = "top";
        internal int TextAngle;

        public string getHorizontalAlignment() { return Horizontal; }
        public string getVerticalAlignment() { return Vertical; }
        public int getTextAngle() { return TextAngle; }
    }
}
