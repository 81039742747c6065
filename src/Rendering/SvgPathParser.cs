// SVG-Path Parser
// Parst SVG-Path "d" Attribut und erstellt polyline points mit Bezierkurven approx

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace ATAS_Indikator.Rendering;

/// <summary>
/// Turns an SVG path data string into polylines in the path's own coordinates, without flipping y.
/// Parse walks the string once with an index, keeping the current point, the current subpath's
/// start and the last command. It handles M, L, H, V, C and Z in either case, with lowercase
/// meaning relative, and numbers after a command repeat it; extra pairs after M become lines. Each
/// cubic curve becomes 20 sampled points. Vertices, curve end points and curve control points widen
/// the running MinX/MinY/MaxX/MaxY bounds; sampled curve points do not.
/// </summary>
internal static class SvgPathParser
{
    // -------------------------------------------------------------
    //  Liefert die 2-D-Punkte eines "d"-Attributs aus SVG.
    //  Bewahrt die Original-Skalierung (kein Flip!).
    // -------------------------------------------------------------
    internal sealed class SvgPath
    {
        /// <summary>
        /// Each M command adds a new point list; Z closes the current list by appending its start
        /// point.
        /// </summary>
        public List<List<PointF>> SubPaths { get; } = new();
        /// <summary>
        /// Bounds start inverted so that the first point sets all four.
        /// </summary>
        public float MinX { get; set; } = float.MaxValue;
        public float MinY { get; set; } = float.MaxValue;
        public float MaxX { get; set; } = float.MinValue;
        public float MaxY { get; set; } = float.MinValue;
    }

    /// <summary>Liefert Punkte in SVG-Koordinatenform (kein Flip!).</summary>
    public static SvgPath Parse(string d)
    {
        // Null, empty or all-whitespace data is rejected before parsing.
        if (string.IsNullOrWhiteSpace(d))
            throw new ArgumentException("Empty path data", nameof(d));

        var path = new SvgPath();
        var cursor = new PointF(0, 0);     // aktuelle Position
        var subStart = new PointF(0, 0);   // Startpunkt des aktuellen Subpaths
        int i = 0;
        // A space marks that no command has been read yet.
        char cmd = ' ';
        // currentSub stays null until the first M. Every other command calls EnsurePoints, so
        // drawing before M throws InvalidOperationException.
        List<PointF>? currentSub = null;

        while (i < d.Length)
        {
            SkipSeparators(d, ref i);
            if (i >= d.Length) break;

            char c = d[i];
            // Any letter counts as a command, so unsupported ones such as Q or A reach the default
            // branch and throw NotSupportedException.
            if (IsCommandLetter(c))
            {
                cmd = c;
                i++;
            }
            else if (cmd == ' ' || char.ToUpperInvariant(cmd) == 'Z')
            {
                // A number before any command letter has no command to belong to, nor has one
                // after Z, which takes no numbers.
                throw new FormatException($"Unexpected character '{c}' at position {i}");
            }

            bool rel = char.IsLower(cmd);
            char abs = char.ToUpperInvariant(cmd);

            switch (abs)
            {
                case 'M':          // Move-to
                {
                    // For the first point the cursor is the previous end point, or (0,0) at the
                    // start, so a leading lowercase m is taken from the origin.
                    var p = ReadPoint(d, ref i, rel, cursor);
                    cursor = p;
                    subStart = p;
                    currentSub = new List<PointF> { p };
                    path.SubPaths.Add(currentSub);
                    UpdateBounds(path, p);

                    // implizite Linie-zu für weitere Koordinaten
                    while (NextIsNumber(d, i))
                    {
                        p = ReadPoint(d, ref i, rel, cursor);
                        currentSub.Add(p);
                        UpdateBounds(path, p);
                        cursor = p;
                    }
                    break;
                }
                case 'L':          // Line-to
                    EnsurePoints(currentSub);
                    // Each further number pair repeats the command, read relative to the point
                    // just added; e.g. "l 1 0 1 0" from (0,0) adds (1,0) and then (2,0).
                    while (true)
                    {
                        var p = ReadPoint(d, ref i, rel, cursor);
                        currentSub!.Add(p);
                        UpdateBounds(path, p);
                        cursor = p;
                        if (!NextIsNumber(d, i)) break;
                    }
                    break;

                case 'H':          // horizontal-to
                    EnsurePoints(currentSub);
                    while (true)
                    {
                        // H changes only x: "h 5" from (2,3) gives (7,3).
                        float x = ReadNumber(d, ref i);
                        if (rel) x += cursor.X;
                        cursor = new PointF(x, cursor.Y);
                        currentSub!.Add(cursor);
                        UpdateBounds(path, cursor);
                        if (!NextIsNumber(d, i)) break;
                    }
                    break;

                case 'V':          // vertical-to
                    EnsurePoints(currentSub);
                    while (true)
                    {
                        float y = ReadNumber(d, ref i);
                        if (rel) y += cursor.Y;
                        cursor = new PointF(cursor.X, y);
                        currentSub!.Add(cursor);
                        UpdateBounds(path, cursor);
                        if (!NextIsNumber(d, i)) break;
                    }
                    break;

                case 'C':          // Cubic Bezier: C c1 c2 end
                    EnsurePoints(currentSub);
                    while (true)
                    {
                        // All three points of a relative segment are offsets from the same start
                        // cursor, which moves to end only after the segment.
                        var c1 = ReadPoint(d, ref i, rel, cursor);
                        var c2 = ReadPoint(d, ref i, rel, cursor);
                        var end = ReadPoint(d, ref i, rel, cursor);

                        ApproxCubic(currentSub!, cursor, c1, c2, end);
                        // Control points also widen the bounds, so the box can be larger than the
                        // drawn curve.
                        UpdateBounds(path, c1);
                        UpdateBounds(path, c2);
                        UpdateBounds(path, end);
                        cursor = end;
                        if (!NextIsNumber(d, i)) break;
                    }
                    break;

                case 'Z':          // Zurück zum Start der Subpath
                    EnsurePoints(currentSub);
                    // After Z the list stays current, so a following L without a new M extends the
                    // closed list.
                    currentSub!.Add(subStart); // expliziter Schlusspunkt
                    cursor = subStart;
                    break;

                default:
                    throw new NotSupportedException($"SVG command '{abs}' not supported.");
            }
        }
        return path;
    }
    private static void EnsurePoints(List<PointF>? pts)
    {
        if (pts == null) throw new InvalidOperationException("Path command before initial 'M'.");
    }

    // -------------------------------------------------------------
    //  Jede Bézier-Kurve mit 0.05-Schritten auflösen
    // -------------------------------------------------------------
    private const float CurveStep = 0.05f; 

    private static void ApproxCubic(
        List<PointF> poly,
        PointF p0, PointF p1, PointF p2, PointF p3)
    {
        // von 0+Step bis 1 (Startpunkt ist bereits enthalten); t is counted in whole steps, so
        // the last sample falls on t=1 exactly.
        int steps = (int)Math.Round(1f / CurveStep);
        // steps is 20, so each curve adds points at t = 0.05 through 1.0; at k = 20, t is exactly
        // 1 and Cubic returns p3.
        for (int k = 1; k <= steps; k++)
        {
            float t = k / (float)steps;
            float x = Cubic(p0.X, p1.X, p2.X, p3.X, t);
            float y = Cubic(p0.Y, p1.Y, p2.Y, p3.Y, t);
            poly.Add(new PointF(x, y));
        }
    }

    private static float Cubic(float a, float b, float c, float d, float t)
    {
        float u = 1 - t;
        // This is the Bernstein form of the cubic: at t = 0.5 the weights are 0.125, 0.375, 0.375
        // and 0.125.
        return u * u * u * a +
               3 * u * u * t * b +
               3 * u * t * t * c +
               t * t * t * d;
    }

    // -------------------------------------------------------------
    //  Zahlen+Parser-Helfer
    // -------------------------------------------------------------
    private static PointF ReadPoint(
        string d, ref int cursor, bool relative, PointF current)
    {
        float x = ReadNumber(d, ref cursor);
        // Separators between x and y may be spaces, commas or line breaks; ReadNumber skips them
        // too.
        SkipSeparators(d, ref cursor);
        float y = ReadNumber(d, ref cursor);
        if (relative)
        {
            x += current.X;
            y += current.Y;
        }
        return new PointF(x, y);
    }

    /// <summary>
    /// Only peeks at the next character, without moving the cursor, to see if the current command
    /// repeats.
    /// </summary>
    private static bool NextIsNumber(string d, int cursor)
    {
        int save = cursor;
        SkipSeparators(d, ref save);
        // Tabs, spaces, commas and line breaks are skipped. A letter, any other character or the
        // end of the string returns false and ends the repeat loop.
        return save < d.Length && (char.IsDigit(d[save]) || d[save] == '-' || d[save] == '+' || d[save] == '.');
    }

    private static float ReadNumber(string d, ref int cursor)
    {
        SkipSeparators(d, ref cursor);
        int start = cursor;
        // Takes a run of digits, one dot and exponents; a sign only at the start or after an
        // exponent. So "1-2" reads 1, then -2, and "2.5.5" reads 2.5, then .5.
        while (cursor < d.Length &&
               (char.IsDigit(d[cursor]) ||
                ((d[cursor] == '-' || d[cursor] == '+') && (cursor == start || d[cursor - 1] == 'e' || d[cursor - 1] == 'E')) ||
                (d[cursor] == '.' && d.IndexOf('.', start, cursor - start) < 0) ||
                d[cursor] == 'e' || d[cursor] == 'E')) cursor++;

        string s = d.Substring(start, cursor - start);
        // InvariantCulture reads '.' as the decimal point in any locale. An empty run, such as a
        // stray character where a number is due, makes float.Parse throw FormatException.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    private static void SkipSeparators(string d, ref int cursor)
    {
        // Only these five characters count as separators; other whitespace stops the skipping.
        while (cursor < d.Length && (d[cursor] == ' ' || d[cursor] == ',' || d[cursor] == '\n' || d[cursor] == '\r' || d[cursor] == '\t'))
            cursor++;
    }

    private static bool IsCommandLetter(char c)
        => char.IsLetter(c);

    private static void UpdateBounds(this SvgPath path, PointF p)
    {
        if (p.X < path.MinX) path.MinX = p.X;
        if (p.Y < path.MinY) path.MinY = p.Y;
        if (p.X > path.MaxX) path.MaxX = p.X;
        if (p.Y > path.MaxY) path.MaxY = p.Y;
    }
}
