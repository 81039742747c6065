/*
 * Draws a mark for every bar where the indicator's "Supra_Long" or "Supra_Short" data series holds
 * a positive value, placing it at the bar's horizontal middle and at the price given by that
 * value. Each mark is either a filled dot or an outline of a vector logo, chosen by an indicator
 * setting that is read anew for every mark. Look and size come from the indicator when it is a
 * SignalEngineIndicator, and fall back to fixed defaults otherwise or when reading fails. The logo
 * path is parsed once per type and scaled so its longer side matches the configured size. Any
 * exception inside OnRender ends drawing for that call without being reported.
 */
using System;
using System.Drawing;
using System.Linq;
using ATAS.DataFeedsCore;
using ATAS.Indicators;
using ATAS_Indikator.Core;
using ATAS_Indikator.Signals;
using OFT.Rendering.Context;
using OFT.Rendering.Settings;
using OFT.Rendering.Tools;

namespace ATAS_Indikator.Rendering
{
    /// <summary>
    /// Renders only during the Final layout pass, as enforced by RendererBase.Render.
    /// </summary>
    internal sealed class SupraClusterRenderer : RendererBase
    {
        private readonly SignalEngine _engine;
        
        // SVG-Pfad für Logo
        private const string PathData = "M24.535,19.25C44.016,10.52 55.766,5.223 64.262,1.332C65.918,0.574 67.309,-0.027 67.352,0C67.539,0.113 76.684,4.215 87.91,9.219C91.688,10.902 96.977,13.266 99.66,14.469C102.344,15.672 107.156,17.828 110.359,19.254C113.559,20.684 116.227,21.949 116.289,22.062C116.352,22.18 119.441,29.848 123.16,39.109C126.879,48.367 131.031,58.676 132.383,62.02C133.734,65.359 134.844,68.18 134.844,68.285C134.844,68.391 134.387,69.586 133.828,70.938C133.27,72.293 131.98,75.469 130.957,78C128.848,83.238 123.688,95.957 119.559,106.105L116.766,112.98L107.215,117.387C88.344,126.094 80.539,129.703 75.266,132.152C72.316,133.523 69.34,134.891 68.648,135.195L67.395,135.75L63.703,134.07C61.672,133.145 57.66,131.309 54.789,129.989C45.02,125.492 39.258,122.859 21.254,114.664C19.594,113.906 18.16,113.219 18.07,113.133C17.914,112.984 15.168,106.246 7.305,86.73C2.508,74.82 0.176,69.082 0.004,68.762C-0.098,68.57 1.969,63.27 9.172,45.242L18.473,21.965L24.535,19.25ZM50.32,11.203C56.406,8.496 62.684,5.688 64.269,4.965C66.219,4.078 67.27,3.672 67.5,3.711C67.691,3.746 70.906,5.16 74.648,6.855C78.391,8.551 82.934,10.59 84.75,11.387C86.562,12.184 90.488,13.93 93.477,15.266C101.168,18.707 107.238,21.41 110.586,22.887C112.176,23.582 113.547,24.227 113.637,24.312C113.73,24.402 114.121,25.246 114.512,26.191C115.652,28.965 120.453,40.816 126.594,56.012C127.707,58.773 129.281,62.664 130.086,64.66L131.555,68.289L130.363,71.188C129.707,72.781 128.011,76.898 126.598,80.34C125.18,83.777 122.926,89.312 121.586,92.637C119.531,97.738 116.324,105.602 115.547,107.438C115.348,107.906 115.281,107.949 114.609,108.031C113.379,108.184 98.434,108.02 97.688,107.848C96.539,107.578 95.434,107 94.84,106.352C94.02,105.465 93.711,104.676 93.641,103.285C93.527,101.02 94.133,99.578 97.008,95.246C101.172,88.973 102.18,86.66 103.051,81.371C103.398,79.281 103.398,74.121 103.051,72.23C102.312,68.172 101.078,65.203 97.148,58.004C92.828,50.098 91.512,47.004 90.914,43.371C90.5,40.844 90.93,37.688 92.012,35.348C92.277,34.77 92.457,34.297 92.414,34.297C92.367,34.297 91.922,34.523 91.426,34.797C88.398,36.457 86.016,39.496 85.09,42.871C84.621,44.578 84.531,45.359 84.406,48.867C84.277,52.484 84.086,53.648 83.398,55.004C82.805,56.164 81.801,56.805 80.844,56.633C79.227,56.336 77.395,54.25 76.629,51.832C75.898,49.516 75.922,47.434 76.73,41.969C77.098,39.508 77.168,38.613 77.176,36.359C77.188,34.082 77.145,33.449 76.879,32.137C75.555,25.617 71.051,18.891 65.516,15.172C64.457,14.461 62.301,13.27 62.07,13.27C62.031,13.27 62.082,13.441 62.191,13.648C62.504,14.258 63.191,16.531 63.492,17.945C64.234,21.43 64.253,25.023 63.551,27.566C62.52,31.301 60.969,34.219 58.016,38.008C54.047,43.098 53.93,43.254 53.031,44.82C52.195,46.277 51.633,47.727 51.047,49.965C50.617,51.602 50.551,52.074 50.492,53.965C50.453,55.23 50.492,56.602 50.59,57.324C50.773,58.707 51.438,61.375 52.176,63.707C53.266,67.141 53.648,68.883 53.723,70.766C53.824,73.258 53.465,74.617 52.379,75.859C50.578,77.906 47.258,77.195 45.871,74.461C45.188,73.113 45.031,72.309 45.051,70.238C45.062,68.539 45.148,67.883 45.758,64.672C46.617,60.152 46.812,58.336 46.707,55.742C46.504,50.781 44.762,46.547 41.688,43.535C40.836,42.703 38.672,41.094 38.559,41.207C38.539,41.227 38.676,41.762 38.863,42.402C39.887,45.949 39.848,49.762 38.75,53.051C38.195,54.703 37.582,56.008 35.473,60.008C32.558,65.535 31.574,68.051 30.777,71.98C30.504,73.34 30.465,73.941 30.465,76.766C30.469,79.512 30.512,80.242 30.773,81.645C31.777,87.066 33.215,90.215 37.441,96.262C39.977,99.883 40.809,101.75 40.668,103.5C40.52,105.32 39.25,107.062 37.629,107.668C36.301,108.164 34.613,108.25 26.832,108.207L19.492,108.168L18.98,106.93C18.34,105.379 14.164,95.121 10.898,87.074C9.535,83.711 7.266,78.172 5.855,74.773C4.449,71.371 3.297,68.465 3.297,68.312C3.297,68.16 4.145,65.996 5.176,63.504C8.348,55.84 18.281,31.078 20.367,25.641C20.613,24.996 20.883,24.426 20.965,24.371C21.051,24.316 22.695,23.566 24.621,22.699C26.551,21.836 30.633,20 33.691,18.625C36.754,17.25 44.238,13.91 50.32,11.203ZM63.141,54.816C63.754,51.965 64.805,49.711 66.461,47.707L67.02,47.027L67.105,48.875C67.172,50.301 67.273,51.004 67.562,51.957C68.633,55.543 70.098,57.812 73.891,61.785C77.859,65.938 79.52,68.391 80.734,71.898C81.527,74.184 81.727,75.438 81.707,77.934C81.691,80.234 81.406,82.156 80.645,85.113C80.465,85.812 80.367,86.387 80.426,86.387C80.637,86.387 81.926,85.281 82.965,84.211C85.035,82.078 86.535,79.578 87.172,77.203C87.34,76.578 87.52,76.117 87.574,76.176C87.723,76.34 88.492,79.457 88.648,80.543C89.336,85.285 88.668,89.457 86.535,93.738C84.914,96.984 82.676,99.66 79.762,101.824C75.359,105.09 71.277,106.598 66.266,106.82C62.465,106.984 58.617,106.332 56.164,105.109C54.895,104.477 53.152,103.262 52.199,102.344C47.414,97.738 47.34,91.113 52.023,86.5L53.004,85.535L53.094,86.613C53.344,89.48 54.25,91.133 56.117,92.113C56.793,92.469 56.969,92.5 58.363,92.5C59.828,92.5 59.906,92.484 60.914,91.992C63.934,90.516 66.754,86.188 67.652,81.645C67.773,81.039 67.844,79.766 67.844,78.207C67.844,76.148 67.789,75.469 67.52,74.152C67.074,71.984 66.348,69.84 65.128,67.074C63.359,63.07 62.914,61.25 62.906,58.004C62.902,56.539 62.969,55.621 63.141,54.816Z";

        // Farbe für SuperCluster-Logos
        private Color GetSupraClusterColor()
        {
            try
            {
                // Each appearance getter follows this pattern: the value is read only when the
                // indicator is a SignalEngineIndicator, and any other indicator type, or an
                // exception while reading, yields the hard-coded default below.
                if (Indicator is SignalEngineIndicator indicator)
                {
                    return indicator.SupraClusterFarbe;
                }
            }
            catch
            {
                // Fallback bei Fehlern
            }
            
            // Standard: Rot
            return Color.FromArgb(220, 20, 20);
        }

        // Größe der SuperCluster-Logos
        private int GetSupraClusterSize()
        {
            try
            {
                if (Indicator is SignalEngineIndicator indicator)
                {
                    return indicator.SupraClusterGroesse;
                }
            }
            catch
            {
                // Fallback bei Fehlern
            }
            
            // Default logo size in pixels; DrawSvgLogo scales the path so its longer side spans
            // this many pixels.
            return 120; // Standard
        }

        // Verwende Dot-Style für SuperCluster
        private bool GetUseDot()
        {
            try
            {
                if (Indicator is SignalEngineIndicator indicator)
                {
                    return indicator.SupraClusterUseDot;
                }
            }
            catch { }
            // False selects the logo outline; true switches every mark to a dot.
            return false; // Standard: SVG-Logo
        }

        private int GetDotSize()
        {
            try
            {
                if (Indicator is SignalEngineIndicator indicator)
                {
                    return indicator.SupraClusterDotSize;
                }
            }
            catch { }
            // Default dot diameter in pixels, also used as the width and height of the dot's
            // bounding square.
            return 8;
        }

        private Color GetDotColor()
        {
            try
            {
                if (Indicator is SignalEngineIndicator indicator)
                {
                    return indicator.SupraClusterDotColor;
                }
            }
            catch { }
            // White is the fallback for both the fill and the outline of dots.
            return Color.White;
        }

        private readonly decimal _tickSize = 1m;
        private readonly int _tickOffset = 20;

        /// <summary>
        /// Leaves the tick size at 1 and the tick offset at 20, as set by the field initializers.
        /// </summary>
        public SupraClusterRenderer(
            Indicator indicator,
            SignalEngine engine)
            : base(indicator)
        {
            _engine = engine;
        }

        /// <summary>
        /// Same as the shorter constructor, but replaces the tick size and tick offset defaults
        /// with the given values.
        /// </summary>
        public SupraClusterRenderer(
            Indicator indicator,
            SignalEngine engine,
            decimal tickSize,
            int tickOffset)
            : base(indicator)
        {
            _engine = engine;
            _tickSize = tickSize;
            _tickOffset = tickOffset;
        }

        /// <summary>
        /// Ohne Wirkung: die Engine ist readonly, gerendert wird direkt aus den DataSeries
        /// </summary>
        public void SetSignalEngine(SignalEngine engine)
        {
        }

        /// <summary>
        /// Marks appear only for values already present in the indicator's data series at render
        /// time.
        /// </summary>
        protected override void OnRender(RenderContext ctx)
        {
            // A single try around the whole loop means an exception at one bar also stops drawing
            // of all later bars for this frame.
            try
            {
                // Signale aus den DataSeries des Indikators lesen
                var supraLongSeries = Indicator.DataSeries.FirstOrDefault(ds => ds.Name == "Supra_Long");
                // Both series are looked up by exact name, taking the first match; if either is
                // absent nothing is drawn, even when the other holds signals.
                var supraShortSeries = Indicator.DataSeries.FirstOrDefault(ds => ds.Name == "Supra_Short");
                
                if (supraLongSeries == null || supraShortSeries == null)
                    return;
                
                // Durchlaufe alle verfügbaren Bars und zeichne Signale vom DataSeries
                var maxCount = Math.Max(supraLongSeries.Count, supraShortSeries.Count);
                // Loops up to the longer series' count; at indices past the end of the shorter
                // series its value is treated as 0, which means no signal.
                for (int barIndex = 0; barIndex < maxCount; barIndex++)
                {
                    // Long Signal
                    decimal longValue = barIndex < supraLongSeries.Count && 
                                       supraLongSeries[barIndex] is decimal val ? val : 0;
                                       
                    // Only positive decimal entries count as signals; 0, negatives and non-decimal
                    // values are skipped. The value itself is used as the price for the mark's
                    // vertical position.
                    if (longValue > 0)
                    {
                        var centerPoint = GetCenterPoint(barIndex, longValue);
                        // Filters out the (-1, -1) point that GetCenterPoint returns on failure;
                        // any other point with a negative Y is skipped too.
                        if (centerPoint.Y >= 0)
                        {
                            // The style setting is reread for every mark, so a change applies on
                            // the next render without rebuilding the renderer.
                            if (GetUseDot())
                                DrawDot(ctx, centerPoint.X, centerPoint.Y);
                            else
                                DrawSvgLogo(ctx, centerPoint.X, centerPoint.Y);
                        }
                    }
                    
                    // Short Signal
                    decimal shortValue = barIndex < supraShortSeries.Count && 
                                        supraShortSeries[barIndex] is decimal val2 ? val2 : 0;
                                        
                    // Short signals are handled exactly like long ones and use the same style,
                    // color and size; a bar with both draws two marks, which coincide when both
                    // values are equal.
                    if (shortValue > 0)
                    {
                        var centerPoint = GetCenterPoint(barIndex, shortValue);
                        if (centerPoint.Y >= 0)
                        {
                            if (GetUseDot())
                                DrawDot(ctx, centerPoint.X, centerPoint.Y);
                            else
                                DrawSvgLogo(ctx, centerPoint.X, centerPoint.Y);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Silent catch - no logging in renderer
            }
        }

        /// <summary>
        /// Centers a square of the configured size on the point: with size 8 and center (100, 50)
        /// the square is (96, 46, 8, 8), and the ellipse is drawn inside it.
        /// </summary>
        private void DrawDot(RenderContext ctx, int centerX, int centerY)
        {
            var dotSize = GetDotSize();
            var dotColor = GetDotColor();
            var halfSize = dotSize / 2;
            
            // Erstelle Rechteck für den Kreis
            var rectangle = new Rectangle(
                centerX - halfSize, 
                centerY - halfSize, 
                dotSize, 
                dotSize
            );
            
            // Zeichne gefüllten Kreis
            ctx.FillEllipse(dotColor, rectangle);
            
            // Zeichne Umrandung
            var pen = new OFT.Rendering.Tools.RenderPen(dotColor);
            // The outline uses a pen built from the same color as the fill, so the edge matches
            // the circle.
            ctx.DrawEllipse(pen, rectangle);
        }

        /// <summary>
        /// Scale maps the longer side of the path's bounding box to the configured size in pixels:
        /// with size 120 and a longer side of 240 path units the scale is 0.5, and the aspect ratio
        /// is kept.
        /// </summary>
        private void DrawSvgLogo(RenderContext ctx, int centerX, int centerY)
        {
            // Berechne Skalierung
            var width = SvgPath.MaxX - SvgPath.MinX;
            var height = SvgPath.MaxY - SvgPath.MinY;
            var scale = GetSupraClusterSize() / Math.Max(width, height);
            
            // Berechne Mittelpunkt des SVG-Pfads
            var svgCenterX = (SvgPath.MinX + SvgPath.MaxX) / 2f;
            var svgCenterY = (SvgPath.MinY + SvgPath.MaxY) / 2f;
            
            // Zeichne jeden Subpfad
            foreach (var subPath in SvgPath.SubPaths)
            {
                // Only consecutive points of a subpath are joined; a subpath with fewer than two
                // points draws nothing, and no segment is added from its last point back to its
                // first.
                for (int i = 0; i < subPath.Count - 1; i++)
                {
                    var p1 = subPath[i];
                    var p2 = subPath[i + 1];
                    
                    // Transformiere Koordinaten
                    var x1Transformed = (int)((p1.X - svgCenterX) * scale + centerX);
                    var y1Transformed = (int)((p1.Y - svgCenterY) * scale + centerY);
                    var x2Transformed = (int)((p2.X - svgCenterX) * scale + centerX);
                    var y2Transformed = (int)((p2.Y - svgCenterY) * scale + centerY);
                    
                    // Stift mit Farbe
                    var pen = new OFT.Rendering.Tools.RenderPen(GetSupraClusterColor());
                    
                    // Offset-Variation für Dicke (-1 bis 0)
                    for (int offsetX = -1; offsetX <= 0; offsetX++)
                    {
                        // Each segment is drawn four times, at offsets (-1,-1), (-1,0), (0,-1) and
                        // (0,0), widening the stroke by one pixel toward the left and top.
                        for (int offsetY = -1; offsetY <= 0; offsetY++)
                        {
                            ctx.DrawLine(pen,
                                x1Transformed + offsetX, 
                                y1Transformed + offsetY, 
                                x2Transformed + offsetX, 
                                y2Transformed + offsetY);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Berechnet den Mittelpunkt einer Bar für das Logo
        /// </summary>
        private Point GetCenterPoint(int barIndex, decimal price)
        {
            // Outer catch: if the bar's X or the price's Y cannot be obtained, (-1, -1) is
            // returned, which the caller treats as nothing to draw.
            try
            {
                // X-Position der Bar mit Offset für bessere Zentrierung
                var x = Indicator.ChartInfo.GetXByBar(barIndex);
                
                // Versuche den echten stepPixels zu bekommen
                try
                {
                    var x2 = Indicator.ChartInfo.GetXByBar(barIndex + 1);
                    var stepPixels = x2 - x;
                    // Moves X to the middle of the bar slot using the distance to the next bar:
                    // bar X 400 and next bar X 412 give a step of 12 and X 406. If the next bar's
                    // X cannot be read, a fixed 8 pixels is added instead.
                    x += stepPixels / 2;
                }
                catch
                {
                    // Fallback: Verwende einen Standard-Offset
                    x += 8;
                }
                
                // Y-Position des Preises
                var y = Indicator.ChartInfo.GetYByPrice(price, false);

                return new Point(x, y);
            }
            catch
            {
                // Fallback bei Fehlern
                return new Point(-1, -1);
            }
        }

        // Parse SVG-Pfad einmal bei der Typinitialisierung
        private static readonly SvgPathParser.SvgPath SvgPath = SvgPathParser.Parse(PathData);
    }
}
