// Stand-in of the AutoCAD .NET API (Autodesk.AutoCAD.Colors): true/indexed colours and
// transparency, only the members the plug-in calls. AutoCAD itself is not rebuilt.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195, ByPen = 196, Foreground = 197, None = 200 }

    public sealed partial class Color
    {
        private static readonly string[] names = { "", "red", "yellow", "green", "cyan", "blue", "magenta", "white" };
        public ColorMethod ColorMethod { get; private set; }
        public short ColorIndex { get; private set; }
        public byte Red { get; private set; }
        public byte Green { get; private set; }
        public byte Blue { get; private set; }
        private Color() { }
        public static Color FromColorIndex(ColorMethod method, short index)
        {
            if (method == ColorMethod.ByLayer) index = 256;
            if (method == ColorMethod.ByBlock) index = 0;
            return new Color { ColorMethod = method, ColorIndex = index };
        }
        public static Color FromRgb(byte r, byte g, byte b) => new Color { ColorMethod = ColorMethod.ByColor, Red = r, Green = g, Blue = b, ColorIndex = -1 };
        public static Color FromColor(System.Drawing.Color c) => FromRgb(c.R, c.G, c.B);
        /// <summary>
        /// The colour book is ignored and the name is parsed as a plain colour, unlike AutoCAD,
        /// which looks the name up in that book.
        /// </summary>
        public static Color FromNames(string name, string book) => Parse(name);
        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;
        public bool IsByBlock => ColorMethod == ColorMethod.ByBlock;
        public bool IsByAci => ColorMethod == ColorMethod.ByAci;
        public bool IsByColor => ColorMethod == ColorMethod.ByColor;
        public string ColorNameForDisplay => ToString();
        public System.Drawing.Color ColorValue
        {
            get
            {
                if (IsByColor) return System.Drawing.Color.FromArgb(Red, Green, Blue);
                switch (ColorIndex)
                {
                    case 1: return System.Drawing.Color.Red;
                    case 2: return System.Drawing.Color.Yellow;
                    case 3: return System.Drawing.Color.Lime;
                    case 4: return System.Drawing.Color.Cyan;
                    case 5: return System.Drawing.Color.Blue;
                    case 6: return System.Drawing.Color.Magenta;
                    // Every index other than 1 to 6 gives white here, including 8 to 255; AutoCAD
                    // maps each index to its own palette colour.
                    default: return System.Drawing.Color.White;
                }
            }
        }
        /// <summary>"ByLayer", "ByBlock", an index 1-255, "r,g,b", or a standard colour name.</summary>
        public override string ToString()
        {
            if (IsByLayer) return "ByLayer";
            if (IsByBlock) return "ByBlock";
            if (IsByColor) return Red + "," + Green + "," + Blue;
            return ColorIndex.ToString(CultureInfo.InvariantCulture);
        }
        internal static Color Parse(string s)
        {
            s = s.Trim();
            if (s.Equals("ByLayer", StringComparison.OrdinalIgnoreCase)) return FromColorIndex(ColorMethod.ByLayer, 256);
            if (s.Equals("ByBlock", StringComparison.OrdinalIgnoreCase)) return FromColorIndex(ColorMethod.ByBlock, 0);
            int i = Array.FindIndex(names, n => n.Length > 0 && n.Equals(s, StringComparison.OrdinalIgnoreCase));
            if (i > 0) return FromColorIndex(ColorMethod.ByAci, (short)i);
            var parts = s.Split(',');
            if (parts.Length == 3) return FromRgb(byte.Parse(parts[0].Trim()), byte.Parse(parts[1].Trim()), byte.Parse(parts[2].Trim()));
            if (short.TryParse(s, out var idx) && idx >= 0 && idx <= 256) return FromColorIndex(idx == 256 ? ColorMethod.ByLayer : idx == 0 ? ColorMethod.ByBlock : ColorMethod.ByAci, idx);
            throw new FormatException("invalid color: " + s);
        }
        public override bool Equals(object o) => o is Color c && c.ToString() == ToString();
        public override int GetHashCode() => ToString().GetHashCode();
    }

    public partial class ColorConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => Color.Parse((string)value);
    }

    public enum TransparencyMethod { ByLayer = 0, ByBlock = 1, ByAlpha = 2 }

    public struct Transparency
    {
        public byte Alpha { get; }
        /// <summary>
        /// Always ByAlpha in this stub, even when it is built from a method, unlike AutoCAD, which
        /// keeps the given method.
        /// </summary>
        public TransparencyMethod TransparencyMethod => TransparencyMethod.ByAlpha;
        public Transparency(byte alpha) { Alpha = alpha; }
        /// <summary>
        /// The method is dropped and alpha is set to 255, so a ByLayer or ByBlock transparency
        /// reads back as a plain alpha value.
        /// </summary>
        public Transparency(TransparencyMethod method) { Alpha = 255; }
        public bool IsByAlpha => true;
        public bool IsByLayer => false;
        public override string ToString() => Alpha.ToString(CultureInfo.InvariantCulture);
    }
}
