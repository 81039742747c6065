// Stand-in of the charting platform's SDK (not the real one): minimal stand-in of WPF's
// System.Windows.Media.Color and ColorConverter, compiled for net10.0 only; written from the plug-in's calls.
using System;

namespace System.Windows.Media
{
    public readonly struct Color : IEquatable<Color>
    {
        private Color(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static Color FromRgb(byte r, byte g, byte b) => new Color(255, r, g, b);

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color(a, r, g, b);

        public static bool operator ==(Color left, Color right) => left.Equals(right);

        public static bool operator !=(Color left, Color right) => !left.Equals(right);

        public bool Equals(Color other) => A == other.A && R == other.R && G == other.G && B == other.B;

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public static class ColorConverter
    {
        // Accepts "#AARRGGBB" and "#RRGGBB"; anything else throws FormatException.
        public static object ConvertFromString(string value)
        {
            // Unlike WPF's ColorConverter, which also reads colour names and the short #RGB and
            // #ARGB forms, this stub accepts only the two lengths checked here and throws
            // FormatException for anything else.
            if (value == null || value.Length < 1 || value[0] != '#' || (value.Length != 9 && value.Length != 7))
                throw new FormatException($"Not a colour: '{value}' (expected #AARRGGBB or #RRGGBB).");
            for (int i = 1; i < value.Length; i++)
            {
                if (!char.IsAsciiHexDigit(value[i]))
                    throw new FormatException($"Not a colour: '{value}' (expected #AARRGGBB or #RRGGBB).");
            }

            int start = 1;
            byte a = 255;
            if (value.Length == 9)
            {
                a = Hex(value, 1);
                start = 3;
            }
            return Color.FromArgb(a, Hex(value, start), Hex(value, start + 2), Hex(value, start + 4));
        }

        private static byte Hex(string s, int index) => Convert.ToByte(s.Substring(index, 2), 16);
    }
}
