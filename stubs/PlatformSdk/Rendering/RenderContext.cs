// Stand-in of the charting platform's SDK (not the real one): not a renderer, it records every drawing call
// as one line of text; written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using OFT.Rendering.Tools;

namespace OFT.Rendering.Context
{
    public class RenderContext
    {
        public List<string> Calls { get; } = new List<string>();

        public void FillPolygon(System.Drawing.Color color, System.Drawing.Point[] points)
        {
            var sb = new StringBuilder("[");
            if (points != null)
            {
                for (int i = 0; i < points.Length; i++)
                {
                    if (i > 0)
                        sb.Append(' ');
                    sb.Append('(').Append(points[i].X).Append(',').Append(points[i].Y).Append(')');
                }
            }
            sb.Append(']');
            Record($"FillPolygon({FormatColor(color)}, {sb})");
        }

        public void FillRectangle(System.Drawing.Color color, System.Drawing.Rectangle rect)
            => Record($"FillRectangle({FormatColor(color)}, {rect})");

        public void DrawRectangle(RenderPen pen, System.Drawing.Rectangle rect)
            => Record($"DrawRectangle({FormatPen(pen)}, {rect})");

        public void DrawLine(RenderPen pen, int x1, int y1, int x2, int y2)
            => Record($"DrawLine({FormatPen(pen)}, {x1}, {y1}, {x2}, {y2})");

        public void FillEllipse(System.Drawing.Color color, System.Drawing.Rectangle rect)
            => Record($"FillEllipse({FormatColor(color)}, {rect})");

        public void DrawEllipse(RenderPen pen, System.Drawing.Rectangle rect)
            => Record($"DrawEllipse({FormatPen(pen)}, {rect})");

        public void DrawString(string text, RenderFont font, System.Drawing.Color color, int x, int y)
            => Record($"DrawString(\"{text}\", {FormatFont(font)}, {FormatColor(color)}, {x}, {y})");

        // Width = ceil(length * size * 0.6), height = ceil(size * 1.5).
        public System.Drawing.Size MeasureString(string text, RenderFont font)
        {
            if (font == null)
                throw new ArgumentNullException(nameof(font));
            Record($"MeasureString(\"{text}\", {FormatFont(font)})");
            // The platform measures with the real font. Here only length and size count, so "abc"
            // at size 10 gives 18 by 15.
            int length = text == null ? 0 : text.Length;
            return new System.Drawing.Size(
                (int)Math.Ceiling(length * font.Size * 0.6),
                (int)Math.Ceiling(font.Size * 1.5));
        }

        private void Record(string call) => Calls.Add(call);

        private static string FormatColor(System.Drawing.Color c) => $"#{c.A:X2}{c.R:X2}{c.G:X2}{c.B:X2}";

        private static string FormatPen(RenderPen pen) => pen == null ? "null" : FormatColor(pen.Color);

        private static string FormatFont(RenderFont font)
            => font == null ? "null" : $"{font.Name} {font.Size.ToString(CultureInfo.InvariantCulture)}";
    }
}
