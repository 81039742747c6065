using System;
using System.Drawing;
using System.Collections.Generic;
using ATAS.DataFeedsCore;
using ATAS.Indicators;
using OFT.Rendering.Context;
using ATAS_Indikator.Channels;
using ATAS_Indikator.UI;

namespace ATAS_Indikator.Rendering
{
    /// <summary>
    /// Renderer für die Kanalfläche (gefüllte Bereiche)
    /// </summary>
    internal sealed class ChannelAreaRenderer : RendererBase
    {
        private readonly ChannelManager _manager;
        private readonly ChannelSettingsNoToggle _settings;
        private readonly ParameterDefinitions _parameters;

        public ChannelAreaRenderer(
            Indicator indicator,
            ChannelManager manager,
            ChannelSettingsNoToggle settings,
            ParameterDefinitions parameters)
            : base(indicator)
        {
            _manager = manager;
            _settings = settings;
            _parameters = parameters;
        }

        protected override void OnRender(RenderContext ctx)
        {
            // ============================================================
            // 1. Guards - Vorab-Prüfungen
            // ============================================================
            
            if (_settings.Deaktivieren)
                return;

            // Without a trading channel for index 0 there is nothing to shade, so the frame is
            // skipped before any geometry is computed.
            if (!_manager.TryGetTradingChannel(0, out var trading) || trading == null)
                return;

            var currentBar = Indicator.CurrentBar;
            // Bar 0 has no earlier bar, and the retry loop and the bar-width probe both step back
            // from the current bar.
            if (currentBar <= 0)
                return;

            var period = _settings.Period;
            // Initialisierung (werden in der Schleife gesetzt)
            decimal slope = 0m;
            decimal midLast = 0m;
            decimal devScaled = 0m;
            int startBarIndex = 0;
            bool channelDataFound = false;
            
            // Bis zu 2 Versuche: aktueller und vorheriger Bar
            for (int retry = 0; retry < 2 && !channelDataFound; retry++)
            {
                // The current bar may not have channel values yet; if reading it throws
                // ArgumentOutOfRangeException, the previous bar is tried once.
                int tryBar = currentBar - retry;
                
                // The channel covers period bars ending at tryBar, so it needs tryBar >= period -
                // 1. Example: period 20 needs bar 19 or later.
                if (tryBar < period - 1)
                    continue; // Noch nicht genug Historie
                
                try
                {
                    // Versuche Werte zu holen
                    slope = trading.GetSlopeAt(tryBar);
                    midLast = trading.GetValueAt(tryBar);
                    devScaled = trading.GetStandardDeviationAt(tryBar) * _settings.StandardDeviationMultiplier;
                    
                    channelDataFound = true;
                    // From here on currentBar means the last bar that really has channel data, so
                    // the polygons end there and not on a bar without values.
                    currentBar = tryBar; // Verwende den erfolgreichen Bar-Index
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Kein Fehler - nächsten Versuch starten
                }
            }
            
            // If neither bar yields values, nothing is drawn rather than a channel built from zero
            // slope and zero mid.
            if (!channelDataFound)
                return;
            
            // midStart = midLast - slope*(period-1)
            var midStart = midLast - slope * (period - 1);
            
            // The clamp to 0 only matters if period is larger than the history; the loops also
            // skip negative indices.
            startBarIndex = currentBar - period + 1;
            if (startBarIndex < 0) startBarIndex = 0;
            
            // Alle Werte sind jetzt bereits gesetzt und in tatsächlichen Preis-Einheiten

            // ============================================================
            // 2. Pixel-basierte Geometrie-Funktionen
            // ============================================================
            Color areaColor = GetChannelColor(slope);
            // KanalTransparenz works as opacity: a higher percent gives a higher alpha and a more
            // solid fill.
            Color fillColor = ApplyTransparency(areaColor, _settings.KanalTransparenz);

            // Zonenbreiten in Ticks
            int innerZone    = _settings.InnerZone;     // Ticks als Zahl
            // Zone widths are whole ticks; they become prices only through tickSize. If the
            // channel at index 0 is missing, tickSize is 1.
            int outerZone    = _settings.OuterZone;     // Ticks als Zahl  
            // TickSize für die Zonen-Offsets
            decimal tickSize = _manager.Get(0)?.TickSize ?? 1m;

            // Pixelbreite eines Bars aus dem vorherigen Bar ermitteln
            int barPixelWidth = 0;
            try
            {
                // The bar width is measured between the previous bar and the current one. If the
                // chart throws, barPixelWidth stays 0 and points sit on the bar's base X without a
                // half-bar shift.
                int prevBar = Math.Max(0, currentBar - 1);
                int x0 = Indicator.ChartInfo.GetXByBar(prevBar);
                int x1 = Indicator.ChartInfo.GetXByBar(prevBar + 1);
                barPixelWidth = x1 - x0;
            }
            catch { }

            // Halbe Bar-Breite als X-Offset
            int halfStep = barPixelWidth / 2;
            
            // ============================================================
            // 3. Upper area curve - Polygon mit exakter Gleichheit
            // ============================================================
            var upperBandPoints = new List<Point>();
            
            // Vorwärts Pass (startBar → lastBar): Outer Upper Linie
            for (int i = 0; i < period; i++)
            {
                // The point for bar i uses the linear mid line rebuilt from midStart and slope,
                // not stored per-bar values. Example: midLast 100, slope 0.5, period 5 gives
                // midStart 98 and mids 98, 98.5, 99, 99.5, 100.
                int barIdx = startBarIndex + i;
                if (barIdx < 0) continue;

                // Erst die Preiswerte exakt berechnen
                var currentMid = midStart + slope * i;
                // The outer edge goes forward and the inner edge goes back, so the points form one
                // closed ring. Putting both passes in the same direction would make the polygon
                // cross itself.
                var outerPrice = CalculateOuterUpperExact(currentMid, devScaled, innerZone, outerZone, tickSize);
                
                // Jetzt in Pixel umrechnen und halbStep mit der Barposition kombinieren
                try
                {
                    int x = GetXByBarWithOffset(barIdx, halfStep);
                    int y = Indicator.ChartInfo.GetYByPrice(outerPrice);

                    // A bar whose coordinates throw is dropped from the ring, not given a default
                    // point; the polygon then joins its neighbours directly.
                    upperBandPoints.Add(new Point(x, y));
                }
                catch { }
            }

            // Rückwärts Pass (lastBar → startBar): Inner Upper Linie
            for (int i = period - 1; i >= 0; i--)
            {
                int barIdx = startBarIndex + i;
                if (barIdx < 0) continue;

                // Erst die Preiswerte exakt berechnen
                var currentMid = midStart + slope * i;
                // The inner and outer prices at one bar come from the same currentMid, so both
                // edges of the band stay parallel to the mid line.
                var innerPrice = CalculateInnerUpperExact(currentMid, devScaled, innerZone, outerZone, tickSize);
                
                // Jetzt in Pixel umrechnen und halbStep mit der Barposition kombinieren
                try
                {
                    int x = GetXByBarWithOffset(barIdx, halfStep);
                    int y = Indicator.ChartInfo.GetYByPrice(innerPrice);

                    upperBandPoints.Add(new Point(x, y));
                }
                catch { }
            }

            // FillPolygon needs at least three points. With fewer, for example period 1 giving two
            // points, the band is not drawn.
            if (upperBandPoints.Count > 2)
                ctx.FillPolygon(fillColor, upperBandPoints.ToArray());

            // ============================================================
            // 4. Lower area curve
            // ============================================================
            var lowerBandPoints = new List<Point>();
            
            // Vorwärts Pass (startBar → lastBar): Inner Lower Linie
            for (int i = 0; i < period; i++)
            {
                int barIdx = startBarIndex + i;
                if (barIdx < 0) continue;

                // Erst die Preiswerte exakt berechnen
                var currentMid = midStart + slope * i;
                // The lower band mirrors the upper one: the inner lower line goes forward and the
                // outer lower line goes back, again closing one ring.
                var innerPrice = CalculateInnerLowerExact(currentMid, devScaled, innerZone, outerZone, tickSize);
                
                // Jetzt in Pixel umrechnen und halbStep mit der Barposition kombinieren
                try
                {
                    int x = GetXByBarWithOffset(barIdx, halfStep);
                    int y = Indicator.ChartInfo.GetYByPrice(innerPrice);

                    lowerBandPoints.Add(new Point(x, y));
                }
                catch { }
            }

            // Rückwärts Pass (lastBar → startBar): Outer Lower Linie
            for (int i = period - 1; i >= 0; i--)
            {
                int barIdx = startBarIndex + i;
                if (barIdx < 0) continue;

                // Erst die Preiswerte exakt berechnen
                var currentMid = midStart + slope * i;
                var outerPrice = CalculateOuterLowerExact(currentMid, devScaled, innerZone, outerZone, tickSize);
                
                // Jetzt in Pixel umrechnen und halbStep mit der Barposition kombinieren
                try
                {
                    int x = GetXByBarWithOffset(barIdx, halfStep);
                    int y = Indicator.ChartInfo.GetYByPrice(outerPrice);

                    lowerBandPoints.Add(new Point(x, y));
                }
                catch { }
            }

            // Both bands use the same fillColor, so they always share the slope colour of the last
            // bar.
            if (lowerBandPoints.Count > 2)
                ctx.FillPolygon(fillColor, lowerBandPoints.ToArray());
        }

        /// <summary>
        /// Bestimmt Kanalfarben basierend auf Steigung
        /// </summary>
        private Color GetChannelColor(decimal slope)
        {
            var absSlope = Math.Abs(slope);
            // The flat threshold is a percent of one tick per bar. Example: 50% with tickSize 0.25
            // counts |slope| < 0.125 as flat.
            var slopeTolerance = (_settings.SlopeTolerancePercent / 100m) * (_manager.Get(0)?.TickSize ?? 1m);

            // Orange für flach (Toleranzbereich)
            if (absSlope < slopeTolerance)
            {
                // A flat channel is orange whatever its sign, because this test comes before the
                // up/down test.
                return Color.FromArgb(255, 165, 0); // Orange
            }
            
            // Grün für aufwärts
            if (slope >= 0)
            {
                // This line is reached only when |slope| is at or above the tolerance, so a
                // positive slope here means up (green). With zero tolerance a slope of exactly 0
                // is green too.
                return Color.FromArgb(0, 255, 0); // Grün
            }
            
            // Rot für abwärts
            return Color.FromArgb(255, 0, 0); // Rot
        }

        /// <summary>
        /// Wendet Transparenz auf eine Farbe an
        /// </summary>
        private Color ApplyTransparency(Color baseColor, int transparencyPercent)
        {
            // Alpha proportional zum Prozentwert (0% = Alpha 0, 100% = Alpha 255)
            int alpha = (int)(255d * transparencyPercent / 100d);
            // Inputs outside 0–100 are clamped. Example: 150% gives alpha 255, and -10% gives
            // alpha 0.
            alpha = Math.Max(0, Math.Min(255, alpha));

            return Color.FromArgb(alpha, baseColor.R, baseColor.G, baseColor.B);
        }

        /// <summary>
        /// Berechnet die exakte innere obere Wertlinie und verwendet denselben Wert für beide Passes
        /// </summary>
        private static decimal CalculateInnerUpperExact(decimal mid, decimal dev, int innerZone, int outerZone, decimal tickSize)
        {
            // Wenn innerZone == 0: innerUpper = Mid + devScaled ohne Offset
            if (innerZone == 0)
            {
                // With innerZone 0 the inner line lies exactly on mid ± devScaled. The zone offset
                // is added on top of the deviation and does not replace it.
                return mid + dev;
            }
            
            // Ansonsten normal berechnen mit innerUpper = Mid + devScaled + innerZone*TickSize
            var raw = mid + dev;
            // Example: mid 100, dev 2, innerZone 3, tickSize 0.25 gives 100 + 2 + 0.75 = 102.75.
            var innerOffset = innerZone * tickSize;
            
            return raw + innerOffset;
        }

        /// <summary>
        /// Berechnet die exakte innere untere Wertlinie und verwendet denselben Wert für beide Passes
        /// </summary>
        private static decimal CalculateInnerLowerExact(decimal mid, decimal dev, int innerZone, int outerZone, decimal tickSize)
        {
            // Wenn innerZone == 0: innerLower = Mid - devScaled ohne Offset
            if (innerZone == 0)
            {
                return mid - dev;
            }
            
            // Ansonsten normal berechnen mit innerLower = Mid - devScaled - innerZone*TickSize
            var raw = mid - dev;
            var innerOffset = innerZone * tickSize;
            
            return raw - innerOffset;
        }

        /// <summary>
        /// Berechnet die exakte äußere obere Wertlinie und verwendet denselben Wert für beide Passes
        /// </summary>
        private static decimal CalculateOuterUpperExact(decimal mid, decimal dev, int innerZone, int outerZone, decimal tickSize)
        {
            // Wenn innerZone == 0: outerUpper = Mid + devScaled + outerZone*TickSize
            if (innerZone == 0)
            {
                // outerZone is counted from the deviation line, not from the inner line. Example:
                // mid 100, dev 2, outerZone 8, tickSize 0.25 gives 104.
                return mid + dev + outerZone * tickSize;
            }
            
            // Ansonsten normal berechnen mit outerUpper = Mid + devScaled + outerZone*TickSize
            var raw = mid + dev;
            var outerOffset = outerZone * tickSize;
            
            return raw + outerOffset;
        }

        /// <summary>
        /// Berechnet die exakte äußere untere Wertlinie und verwendet denselben Wert für beide Passes
        /// </summary>
        private static decimal CalculateOuterLowerExact(decimal mid, decimal dev, int innerZone, int outerZone, decimal tickSize)
        {
            // Wenn innerZone == 0: outerLower = Mid - devScaled - outerZone*TickSize
            if (innerZone == 0)
            {
                // Same distance as the outer upper line, mirrored below mid: 100 - 2 - 2 = 96 with
                // the numbers above.
                return mid - dev - outerZone * tickSize;
            }
            
            // Ansonsten normal berechnen mit outerLower = Mid - devScaled - outerZone*TickSize
            var raw = mid - dev;
            var outerOffset = outerZone * tickSize;
            
            return raw - outerOffset;
        }

        /// <summary>
        /// Hilfsmethode: Berechnet X-Koordinate mit halbem Stepwert, um Strichkontakt bei Skalenstrichen zu vermeiden
        /// </summary>
        private int GetXByBarWithOffset(int barIdx, int halfStep)
        {
            // The half-bar shift is added to the base X. If the chart throws, the call is repeated
            // without the shift, and that second call can still throw to the caller's own catch.
            try
            {
                var baseX = Indicator.ChartInfo.GetXByBar(barIdx);
                return baseX + halfStep;
            }
            catch 
            {
                // This retry is not guarded; an exception here reaches the per-point catch in
                // OnRender, which drops that point.
                return Indicator.ChartInfo.GetXByBar(barIdx); // Fallback ohne Offset
            }
        }
    }
}
