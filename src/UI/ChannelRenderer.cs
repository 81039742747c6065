/*
 * Draws three linear-regression channels, their zone lines and signal markers by writing values
 * into ValueDataSeries registered on the host indicator, where a value of 0 means "nothing drawn"
 * at that bar. The constructor creates and registers every fixed series. Render(bar) is the
 * per-bar path: it redraws each active channel's whole regression window from the ChannelManager's
 * trading channel, publishes channel 1's line values to TradingSignalBus, and then rewrites the
 * current bar's arrows, cluster dots and supra dots from SignalEngine.Signals. SetSignalEngine
 * wipes all marker series and replays every stored signal. Arrow slots are shared through
 * per-direction maps keyed by lowercase type, which GetFreeSeries extends with numbered series
 * whenever a slot is already taken at a bar.
 */
using System;
using System.Windows.Media;
using ATAS.Indicators;
using ATAS_Indikator.Channels;
using ATAS_Indikator.Core.Models;
using ATAS_Indikator.Signals;
using System.Collections.Generic;
using System.Linq;
using ATAS_Indikator.Trading;

namespace ATAS_Indikator.UI
{
    /// <summary>
    /// Rendert die LRC-Kanäle (Mitte + 3 Bänder) und alle SignalEngine-Pfeile
    /// in die DataSeries des Hauptindikators.
    /// </summary>
    public class ChannelRenderer
    {
        private readonly Indicator _indicator;
        private readonly ChannelManager _manager;
        private readonly ParameterDefinitions _p;

        // 3 Kanal-Systeme: Index 0=Main(Niedrig), 1=Mid(Mittel), 2=High(Hoch)
        private readonly (ValueDataSeries Center, ValueDataSeries Upper, ValueDataSeries Lower)[] _channelsSeries = new (ValueDataSeries, ValueDataSeries, ValueDataSeries)[3];
        
        /// <summary>
        /// Zone lines belong to channel 1 (index 0) only. Render recolours them with channel 1's
        /// trend colour and fills them from channel 1's band.
        /// </summary>
        private readonly ValueDataSeries _upperInnerSeries;
        private readonly ValueDataSeries _lowerInnerSeries;
        private readonly ValueDataSeries _upperOuterSeries;
        private readonly ValueDataSeries _lowerOuterSeries;
        /// <summary>
        /// Turns tick-count parameters (zone offsets, arrow spacing, slope tolerance) into price
        /// distances.
        /// </summary>
        private readonly decimal _tickSize;
        /// <summary>
        /// While this is null, Render skips the whole marker section and only channel lines are
        /// written.
        /// </summary>
        private SignalEngine? _signalEngine;
        
        // Long / Short pro Typ – und Cluster-Paar
        private readonly Dictionary<string, ValueDataSeries> _longSeriesByType  = new();
        /// <summary>
        /// Both maps are keyed by the lowercase type name. GetFreeSeries adds keys such as
        /// "delta_1" or "delta_2" when more than one arrow of a type and direction falls on the
        /// same bar.
        /// </summary>
        private readonly Dictionary<string, ValueDataSeries> _shortSeriesByType = new();
        /// <summary>
        /// Cluster and supra markers each have one series per direction with no numbered slots, so
        /// a later write at the same bar replaces an earlier one.
        /// </summary>
        private readonly ValueDataSeries _clusterLongSeries;
        private readonly ValueDataSeries _clusterShortSeries;
        private readonly ValueDataSeries _supraLongSeries;
        private readonly ValueDataSeries _supraShortSeries;

        /// <summary>
        /// Every construction adds 35 series to indicator.DataSeries: 9 channel lines, 4 zone
        /// lines, 18 arrow series, 2 cluster and 2 supra series. The signal engine may be null and
        /// can be supplied later through SetSignalEngine.
        /// </summary>
        public ChannelRenderer(Indicator indicator, ChannelManager manager, ParameterDefinitions parameters, decimal tickSize, SignalEngine? signalEngine = null)
        {
            _indicator    = indicator;
            _manager      = manager;
            _p            = parameters;
            _tickSize     = tickSize;
            _signalEngine = signalEngine;

            // Kanal-Mitte + Bänder: 3 Systeme dynamisch erstellen
            // Index 0 = Main(Niedrig), 1 = Mid(Mittel), 2 = High(Hoch)
            for (int sys = 0; sys < 3; sys++)
            {
                // ShowZeroValue = false is what makes the zeroing used throughout this class hide
                // a line or marker at a bar. The display name is "LRC Center 1..3", and Name is
                // then set to "LRC.Center1..3".
                var centerS = new ValueDataSeries($"LRC Center {sys+1}")
                {
                    VisualType = VisualMode.Line, 
                    Color = System.Windows.Media.Color.FromRgb(0, 191, 255), // DeepSkyBlue
                    ScaleIt = false,
                    ShowZeroValue = false
                };
                centerS.Name = $"LRC.Center{sys+1}";
                var upperS = new ValueDataSeries($"LRC Upper {sys+1}")
                {
                    VisualType = VisualMode.Line, 
                    Color = System.Windows.Media.Color.FromRgb(0, 255, 0), // Green
                    ScaleIt = false,
                    ShowZeroValue = false
                };
                upperS.Name = $"LRC.Upper{sys+1}";
                var lowerS = new ValueDataSeries($"LRC Lower {sys+1}")
                {
                    VisualType = VisualMode.Line, 
                    Color = System.Windows.Media.Color.FromRgb(0, 255, 0), // Green
                    ScaleIt = false,
                    ShowZeroValue = false
                };
                lowerS.Name = $"LRC.Lower{sys+1}";

                // Stored by system index so that Render can find a channel's three lines with the
                // same index it passes to ChannelManager.TryGetTradingChannel.
                _channelsSeries[sys] = (centerS, upperS, lowerS);
                
                indicator.DataSeries.Add(centerS);
                indicator.DataSeries.Add(upperS);
                indicator.DataSeries.Add(lowerS);
            }

            // Innen-/Aussen-Bänder INSgesamt (Bezüge zum Hauptkanal / Kanal 1)
            _upperInnerSeries = new ValueDataSeries("UpperInner")
                { Color = System.Windows.Media.Color.FromRgb(255, 165, 0), ScaleIt = false };  // Orange
            _lowerInnerSeries = new ValueDataSeries("LowerInner")
                { Color = System.Windows.Media.Color.FromRgb(255, 165, 0), ScaleIt = false };  // Orange
            _upperOuterSeries = new ValueDataSeries("UpperOuter")
                { Color = System.Windows.Media.Color.FromRgb(255, 0, 0), ScaleIt = false };    // Rot
            _lowerOuterSeries = new ValueDataSeries("LowerOuter")
                { Color = System.Windows.Media.Color.FromRgb(255, 0, 0), ScaleIt = false };    // Rot

            // The orange and red colours given above are only initial. Render replaces them with
            // channel 1's colour and sets width 2 as soon as channel 1 draws.
            indicator.DataSeries.Add(_upperInnerSeries);
            indicator.DataSeries.Add(_lowerInnerSeries);
            indicator.DataSeries.Add(_upperOuterSeries);
            indicator.DataSeries.Add(_lowerOuterSeries);

            // Pro SignalType ein Long-Slot und ein Short-Slot
            // ──────────────────────────────────────────────────────────────────────
            var typesForSlots = new[] { "Delta", "OutsidePoc", "Exhaustion", "Imbalance", "Absorption", "BidAskVolumeRatio", "CumulativeDelta", "Volume", "AND" };
            // Nine types with two series each. A type not listed here, such as "DeltaTurnaround",
            // gets its series created lazily by GetFreeSeries the first time such a signal is
            // placed.
            foreach (var type in typesForSlots)
            {
                // The colour comes from the substring rules in GetColorBySignalType.
                // "CumulativeDelta" contains "delta" but falls through to grey, and
                // "BidAskVolumeRatio" matches "bidask" before "volume".
                var dsLong = new ValueDataSeries($"{type}_Long")
                {
                    VisualType = VisualMode.UpArrow,
                    Width = 3,
                    ShowZeroValue = false,
                    Color = GetColorBySignalType(type)
                };
                var dsShort = new ValueDataSeries($"{type}_Short")
                {
                    VisualType = VisualMode.DownArrow,
                    Width = 3,
                    ShowZeroValue = false,
                    Color = GetColorBySignalType(type)
                };
                // Arrow series are registered in the same order as the type list, each type's long
                // series before its short one.
                _indicator.DataSeries.Add(dsLong);
                _indicator.DataSeries.Add(dsShort);
                // Use lowercase type as key (e.g., "delta", "outsidepoc")
                _longSeriesByType[type.ToLowerInvariant()]  = dsLong;
                _shortSeriesByType[type.ToLowerInvariant()] = dsShort;
            }

            // Cluster-Marker: Breite 16
            var clusterClr = ToMedia(_p.SignalClusterFarbe);
            // The cluster colour comes from a System.Drawing parameter converted by ToMedia.
            // UpdateClusterColors reapplies it after the parameter changes.
            _clusterLongSeries  = new ValueDataSeries("Cluster_Long")
                { VisualType = VisualMode.Dots, Width = 16, ShowZeroValue = false, Color = clusterClr };
            _clusterShortSeries = new ValueDataSeries("Cluster_Short")
                { VisualType = VisualMode.Dots, Width = 16, ShowZeroValue = false, Color = clusterClr };
            _indicator.DataSeries.Add(_clusterLongSeries);
            _indicator.DataSeries.Add(_clusterShortSeries);

            // Supra-Marker: 1 Pixel Punkte
            _supraLongSeries = new ValueDataSeries("Supra_Long")
                { 
                    VisualType = VisualMode.Dots, 
                    Width = 1, 
                    ShowZeroValue = false, 
                    Color = System.Windows.Media.Color.FromArgb(1, 255, 0, 0), // Fast transparent, keine visuelle Darstellung
                    ScaleIt = false
                };
            // An alpha of 1 out of 255 makes these dots practically invisible. They still hold the
            // supra signal price at their bar.
            _supraShortSeries = new ValueDataSeries("Supra_Short")
                { 
                    VisualType = VisualMode.Dots, 
                    Width = 1, 
                    ShowZeroValue = false, 
                    Color = System.Windows.Media.Color.FromArgb(1, 255, 0, 0), // Fast transparent
                    ScaleIt = false
                };
            _indicator.DataSeries.Add(_supraLongSeries);
            _indicator.DataSeries.Add(_supraShortSeries);
            _signalEngine = signalEngine;
        }

        /// <summary>Gibt die Farbe für einen Signal-Typ zurück.</summary>
        internal System.Windows.Media.Color GetColorBySignalType(string signalType)
        {
            // Substring tests run in order and the first match wins. "DeltaTurnaround" hits
            // "turnaround" before "delta" (dark orange). "CumulativeDelta" skips the delta rule
            // because of "cumulative" and ends up grey. A type containing none of the listed
            // substrings gets white. signalType must not be null, because ToLower is called on it.
            var lower = signalType.ToLower();
            
            // Spezifische Signal-Typen haben eigene Farben (VOR allgemeinen Prüfungen)
            if (lower.Contains("turnaround")) return System.Windows.Media.Color.FromArgb(255, 212, 81, 0);     // DarkOrange #d45100 - Delta Turnaround
            if (lower.Contains("delta") && !lower.Contains("cumulative")) return System.Windows.Media.Color.FromRgb(255, 0, 0);       // Red #ff0000
            if (lower.Contains("outsidepoc") || lower.Contains("outside")) return System.Windows.Media.Color.FromRgb(224, 224, 0);    // Gold #e0e000
            if (lower.Contains("exhaustion")) return System.Windows.Media.Color.FromRgb(203, 175, 237);                              // Exhaustion #cbafed
            if (lower.Contains("imbalance")) return System.Windows.Media.Color.FromRgb(13, 214, 211);                                 // Imbalance #0dd6d3
            if (lower.Contains("absorption")) return System.Windows.Media.Color.FromRgb(255, 0, 255);                                 // Magenta #ff00ff
            if (lower.Contains("bidask") || lower.Contains("ratio")) return System.Windows.Media.Color.FromRgb(244, 132, 129);        // Red-Gold #f48481
            if (lower.Contains("cumulative")) return System.Windows.Media.Color.FromRgb(138, 138, 138);                                // Grau #8a8a8a
            if (lower.Contains("volume")) return System.Windows.Media.Color.FromArgb(240, 0, 0, 255);                                   // Blau 94% #0000ff
            if (lower.Contains("and")) return System.Windows.Media.Color.FromRgb(255, 255, 0);                                        // Yellow-Gold #ffff00
            if (lower.Contains("cluster")) return ToMedia(_p.SignalClusterFarbe);
            
            // Standard-Farbe für unbekannte Typen
            return System.Windows.Media.Color.FromRgb(255, 255, 255);
        }

        // Ordnung für eindeutige Layout-Slots (Rangfolge unter der Kerze)
        private static readonly Dictionary<string,int> _fixedOrder = new(StringComparer.OrdinalIgnoreCase)
        {
            { "Delta", 0 },
            { "DeltaTurnaround", 1 },
            { "Volume", 2 },
            { "OutsidePoc", 3 },
            { "Exhaustion", 4 },
            { "Imbalance", 5 },
            { "Absorption", 6 },
            { "BidAskVolumeRatio", 7 },
            { "CumulativeDelta", 8 },
            { "AND", 9 },
            { "CLUSTER", 10 },
            { "SUPRA", 11 }
        };

        /// <summary>
        /// Rendert Kanal-Linien, Zonen und Signal-Pfeile für den angegebenen Bar.
        /// </summary>
        public void Render(int bar)
        {
            // Warm-up: DataSet.Count unzuverlaessig im Konstruktor -> parameter-basiert
            int warmUpBar = Math.Max(_p.Kanal1.Period,
                            Math.Max(_p.Kanal2.Aktivieren ? _p.Kanal2.Period : 0,
                                     _p.Kanal3.Aktivieren ? _p.Kanal3.Period : 0));
            // Nothing is written before the longest active period has elapsed, and this includes
            // arrows. Example: Kanal1.Period 100, Kanal2 active with 200, Kanal3 off gives
            // warmUpBar 200, so bars 0..198 return at once. SetSignalEngine has no such check.
            if (bar < warmUpBar - 1) return;

            // ── Kanal-Mitte + Bänder für ALLE 3 Kanäle rendern ──
            var colorUp = System.Windows.Media.Color.FromRgb(0, 255, 0);
            var colorDn = System.Windows.Media.Color.FromRgb(255, 0, 0);
            var colorFlat = System.Windows.Media.Color.FromRgb(255, 165, 0);

            // Each system is handled independently. A failure or skip in one system (continue)
            // leaves the others and the marker section unaffected.
            for (int sys = 0; sys < 3; sys++)
            {
                // Channel 1 is always treated as active. Inactive channels 2 and 3 leave their
                // series untouched rather than zeroed.
                bool sysActive = (sys == 0) ? true : (sys == 1) ? _p.Kanal2.Aktivieren : _p.Kanal3.Aktivieren;
                if (!sysActive) continue;

                var ch = _channelsSeries[sys];
                
                // Prüfe ob Linien-Rendering deaktiviert ist und Channel existiert
                bool skipLineRendering = sys == 0 ? (_p.Kanal1.Deaktivieren || _p.Kanal1.KanalLinienAusblenden)
                                       : sys == 1 ? _p.Kanal2.KanalLinienAusblenden
                                       : _p.Kanal3.KanalLinienAusblenden;
                
                // When hidden, only the current bar of this channel's three lines is zeroed.
                // Values already written for earlier bars and the zone lines are left as they are.
                if (skipLineRendering)
                {
                    ch.Center[bar] = 0;
                    ch.Upper[bar] = 0;
                    ch.Lower[bar] = 0;
                    continue; // Linien nicht zeichnen, aber Signals werden separat berechnet
                }

                // The channel is looked up by system index. If it is missing, the current bar is
                // zeroed when it is within the series' range.
                if (!_manager.TryGetTradingChannel(sys, out var tradingCh) || tradingCh == null)
                {
                    if (sysActive)
                    {
                        if (bar < ch.Center.Count)
                        {
                            ch.Center[bar] = 0;
                            ch.Upper[bar] = 0;
                            ch.Lower[bar] = 0;
                        }
                    }
                    continue;
                }

                // Parameters for the system are picked by index. The band multiplier is
                // configurable only for channel 1, while channels 2 and 3 use a fixed 2.0.
                var pPeriod = sys == 0 ? _p.Kanal1.Period : sys == 1 ? _p.Kanal2.Period : _p.Kanal3.Period;
                var pInner   = sys == 0 ? _p.Kanal1.InnerZone : sys == 1 ? _p.Kanal2.InnerZone : _p.Kanal3.InnerZone;
                var pOuter   = sys == 0 ? _p.Kanal1.OuterZone : sys == 1 ? _p.Kanal2.OuterZone : _p.Kanal3.OuterZone;
                var pSlope   = sys == 0 ? _p.Kanal1.SlopeTolerancePercent : sys == 1 ? _p.Kanal2.SlopeTolerancePercent : _p.Kanal3.SlopeTolerancePercent;
                var pStdDev  = sys == 0 ? _p.Kanal1.StandardDeviationMultiplier : sys == 1 ? 2.0m : 2.0m;

                if (bar < pPeriod - 1) continue;
                
                decimal slope, value, deviation;
                // If the channel has no value at this bar, this system is skipped for this call
                // and its series keep their previous values.
                try
                {
                    slope     = tradingCh.GetSlopeAt(bar);
                    value     = tradingCh.GetValueAt(bar);
                    // The band half-width is the standard deviation scaled by the multiplier.
                    // Example: deviation 3.5 × 2.0 gives bands 7 price units above and below the
                    // center.
                    deviation = tradingCh.GetStandardDeviationAt(bar) * pStdDev;
                }
                catch (ArgumentOutOfRangeException) { continue; }

                // The window covers the last pPeriod bars ending at bar. Example: bar 250 with
                // period 100 gives bars 151..250.
                int startBar = bar - pPeriod + 1;
                if (startBar < 0) startBar = 0;

                // The regression line is extended back from its value at bar using the per-bar
                // slope. Example: value 4500, slope 0.25, period 100 gives startValue 4475.25, and
                // j = 99 lands back on 4500.
                var startValue   = value - slope * (pPeriod - 1);
                decimal absSlope = Math.Abs(slope);
                // The tolerance is a percentage of one tick per bar. Example: 50 % with tick size
                // 0.25 gives 0.125. A slope of ±0.1 then counts as flat (orange), while 0.2 is up
                // (green) and -0.2 is down (red).
                decimal tolerance= pSlope / 100m * _tickSize;

                var baseColor = absSlope < tolerance ? colorFlat : (slope >= 0 ? colorUp : colorDn);

                // Deckkraft je Kanal: 1 = voll, 2 = 60 %, 3 = 30 %
                double opacity = sys switch { 0 => 1d, 1 => 0.6, 2 => 0.3 };
                // ScaleAlpha multiplies the colour's full alpha of 255 and truncates. Channels 1,
                // 2 and 3 therefore get alpha 255, 153 and 76 (76.5 cut down).
                var chColor = ScaleAlpha(baseColor, opacity);

                // The colour is a property of the whole series, so the entire line takes the trend
                // colour computed at the latest rendered bar.
                ch.Upper.Color = chColor;
                ch.Lower.Color = chColor;
                ch.Center.Color = chColor;

                // Zonen-Farben vom Hauptkanal synchronisieren (nur für 1)
                if (sys == 0) {
                    _upperInnerSeries.Color = chColor;
                    _lowerInnerSeries.Color = chColor;
                    _upperOuterSeries.Color = chColor;
                    _lowerOuterSeries.Color = chColor;
                    
                    _upperInnerSeries.Width = 2;
                    _lowerInnerSeries.Width = 2;
                    _upperOuterSeries.Width = 2;
                    _lowerOuterSeries.Width = 2;
                }

                // The bar just before the window is zeroed so that the line does not keep a stale
                // first point as the window slides. Example: a window of 150..249 followed by
                // 151..250 clears bar 150. Only this one bar is cleared, which relies on Render
                // advancing one bar at a time.
                int preBar = startBar - 1;
                if (preBar >= 0 && preBar < ch.Center.Count)
                {
                    ch.Center[preBar] = 0;
                    ch.Upper[preBar] = 0;
                    ch.Lower[preBar] = 0;
                    if (sys == 0) {
                        _upperInnerSeries[preBar] = 0;
                        _lowerInnerSeries[preBar] = 0;
                        _upperOuterSeries[preBar] = 0;
                        _lowerOuterSeries[preBar] = 0;
                    }
                }

                // Every call rewrites the whole window of pPeriod bars, so past bars always show
                // the current regression line rather than the values at their own time.
                for (int j = 0; j < pPeriod; j++)
                {
                    int screenBar = startBar + j;
                    if (screenBar < 0) continue;
                    decimal cv = startValue + slope * j;
                    ch.Center[screenBar] = cv;
                    ch.Upper[screenBar] = cv + deviation;
                    ch.Lower[screenBar] = cv - deviation;

                    if (sys == 0) {
                        // Zone lines follow channel 1's hide flags so they vanish together with
                        // it. This branch is reached only when those flags are off, because the
                        // hidden case is skipped earlier.
                        if (_p.Kanal1.Deaktivieren || _p.Kanal1.KanalLinienAusblenden) {
                            _upperInnerSeries[screenBar] = 0;
                            _lowerInnerSeries[screenBar] = 0;
                            _upperOuterSeries[screenBar] = 0;
                            _lowerOuterSeries[screenBar] = 0;
                        } else if (pInner == 0) {
                            // With no inner offset, the inner lines coincide with the bands and
                            // the outer lines sit pOuter ticks beyond them. This gives the same
                            // values as the general branch with a zero inner offset.
                            _upperInnerSeries[screenBar] = cv + deviation;
                            _lowerInnerSeries[screenBar] = cv - deviation;
                            _upperOuterSeries[screenBar] = cv + deviation + pOuter * _tickSize;
                            _lowerOuterSeries[screenBar] = cv - deviation - pOuter * _tickSize;
                        } else {
                            // Both offsets are measured from the band, not the outer from the
                            // inner. Example: upper band 4510, inner 4, outer 10, tick 0.25 gives
                            // inner 4511 and outer 4512.5.
                            decimal upper = cv + deviation;
                            decimal lower = cv - deviation;
                            decimal innerOffset = pInner * _tickSize;
                            decimal outerOffset = pOuter * _tickSize;
                            _upperInnerSeries[screenBar] = upper + innerOffset;
                            _lowerInnerSeries[screenBar] = lower - innerOffset;
                            _upperOuterSeries[screenBar] = upper + outerOffset;
                            _lowerOuterSeries[screenBar] = lower - outerOffset;
                        }
                    }
                }
            }

            // Publish Channel Lines to TradingSignalBus
            try {
                // Published values come from channel 1's series at this bar and are 0 when channel
                // 1 was hidden or not drawn. The catch-all below keeps a failing publish from
                // stopping the marker section.
                var upperInner = bar < _upperInnerSeries.Count ? _upperInnerSeries[bar] : 0;
                var upperMiddle = bar < _channelsSeries[0].Upper.Count ? _channelsSeries[0].Upper[bar] : 0;
                var upperOuter = bar < _upperOuterSeries.Count ? _upperOuterSeries[bar] : 0;
                var lowerInner = bar < _lowerInnerSeries.Count ? _lowerInnerSeries[bar] : 0;
                var lowerMiddle = bar < _channelsSeries[0].Lower.Count ? _channelsSeries[0].Lower[bar] : 0;
                var lowerOuter = bar < _lowerOuterSeries.Count ? _lowerOuterSeries[bar] : 0;
                // The published center is the midpoint of the two outer lines. For a symmetric
                // channel this equals the regression value, for example (4512.5 + 4487.5) / 2 =
                // 4500.
                var channelCenter = (upperOuter + lowerOuter) / 2m;

                var channelLines = new ATAS_Indikator.Trading.ChannelLinesDto
                {
                    UpperInner = upperInner,
                    UpperMiddle = upperMiddle,
                    UpperOuter = upperOuter,
                    LowerInner = lowerInner,
                    LowerMiddle = lowerMiddle,
                    LowerOuter = lowerOuter,
                    ChannelCenter = channelCenter
                };
                ATAS_Indikator.Trading.TradingSignalBus.Publish(channelLines);
            } catch { }

            // ── Signal-Pfeile (OHNE Durchschnitt) ──
            if (_signalEngine != null)
            {
                // Letzte Bar auf 0 setzen (nicht Clear - das löscht sonst alle Bars!)
                foreach (var ds in _longSeriesByType.Values) SafeSet(ds, bar, 0m);
                // The numbered slot series in both maps are zeroed as well. GetFreeSeries treats 0
                // as free, so re-rendering the same bar starts slot assignment at the base series
                // again instead of piling into new slots.
                foreach (var ds in _shortSeriesByType.Values) SafeSet(ds, bar, 0m);
                SafeSet(_clusterLongSeries, bar, 0m);
                SafeSet(_clusterShortSeries, bar, 0m);
                SafeSet(_supraLongSeries, bar, 0m);
                SafeSet(_supraShortSeries, bar, 0m);

                // Every call scans the engine's whole signal list for this bar.
                var signals = _signalEngine.Signals.Where(s => s.BarIndex == bar).ToList();

                // "CLUSTER" and "SUPRA" are matched case-sensitively. Signals with Direction 0
                // reach neither arrow list, and such cluster or supra signals are not drawn
                // either.
                var otherSignals  = signals.Where(s => s.Type != "CLUSTER" && s.Type != "SUPRA").ToList();
                var clusterSignals= signals.Where(s => s.Type == "CLUSTER").ToList();
                var supraSignals  = signals.Where(s => s.Type == "SUPRA").ToList();

                // Normale Pfeile (Delta/And/Imb/Abs/Exc/OutPoc/Vol) pro SignalType, nach Typ sortiert
                var longSignals = otherSignals.Where(s => s.Direction > 0)
                                              .OrderBy(s => s.Type, StringComparer.OrdinalIgnoreCase)
                                              .ToList();
                // Sorting by type name, ignoring case, fixes the stacking order from the candle
                // outward. Example: Absorption is nearest, then Delta, then Imbalance. Unlike
                // SetSignalEngine, duplicates are not removed here.
                var shortSignals= otherSignals.Where(s => s.Direction < 0)
                                              .OrderBy(s => s.Type, StringComparer.OrdinalIgnoreCase)
                                              .ToList();

                PlaceArrowGroup(longSignals, _longSeriesByType,  isLong: true,  bar: bar);
                PlaceArrowGroup(shortSignals,_shortSeriesByType, isLong: false, bar: bar);

                // Cluster
                if (_p.SignalClusterAktivieren)
                {
                    // longBase is the position of the farthest stacked long arrow. Example: lowest
                    // long price 4490, AbstandZuKerzen 4, PfeilAbstand 6, tick 0.25, three arrows
                    // gives firstLongY 4489 and longBase 4486. With SignalClusterAbstand 8, the
                    // cluster dot goes to 4484.
                    if (clusterSignals.Count > 0)
                    {
                        decimal? longBase = null, shortBase = null;
                        if (longSignals.Count > 0)
                        {
                            var longBarMin  = longSignals.Min(s => s.Price);
                            var firstLongY  = longBarMin - _p.AbstandZuKerzen * _tickSize;
                            longBase  = firstLongY - (longSignals.Count - 1) * _p.PfeilAbstand * _tickSize;
                        }
                        if (shortSignals.Count > 0)
                        {
                            var shortBarMax = shortSignals.Max(s => s.Price);
                            var firstShortY = shortBarMax + _p.AbstandZuKerzen * _tickSize;
                            shortBase = firstShortY + (shortSignals.Count - 1) * _p.PfeilAbstand * _tickSize;
                        }

                        foreach (var cs in clusterSignals)
                        {
                            if (cs.Direction > 0)
                            {
                                // Without normal arrows in the same direction, the dot is offset
                                // from the cluster signal's own price.
                                var baseY = longBase ?? cs.Price;
                                SafeSet(_clusterLongSeries, bar, baseY - _p.SignalClusterAbstand * _tickSize);
                            }
                            else if (cs.Direction < 0)
                            {
                                var baseY = shortBase ?? cs.Price;
                                SafeSet(_clusterShortSeries, bar, baseY + _p.SignalClusterAbstand * _tickSize);
                            }
                        }
                    }
                    else
                    {
                        SafeSet(_clusterLongSeries, bar, 0m);
                        SafeSet(_clusterShortSeries, bar, 0m);
                    }
                }
                else
                {
                    SafeSet(_clusterLongSeries, bar, 0m);
                    SafeSet(_clusterShortSeries, bar, 0m);
                }

                // Supra-Marker: direkt am Signalpreis (keine Abstand-Bedingung)
                if (supraSignals.Count > 0)
                {
                    // Supra dots sit exactly at the signal price. When several share a direction
                    // at a bar, the last one written remains.
                    foreach (var ss in supraSignals)
                    {
                        if (ss.Direction > 0) SafeSet(_supraLongSeries, bar, ss.Price);
                        else if (ss.Direction < 0) SafeSet(_supraShortSeries, bar, ss.Price);
                    }
                }
                else
                {
                    SafeSet(_supraLongSeries, bar, 0m);
                    SafeSet(_supraShortSeries, bar, 0m);
                }
            }
        }

        /// <summary>
        /// Blendet alle Hauptkomponenten aus, indem die vorhandenen DataSeries-Werte auf 0 gesetzt werden.
        /// </summary>
        public void RenderBlocked(int bar)
        {
            // Every ValueDataSeries on the indicator is zeroed at this bar. This includes channel
            // lines, zone lines, every marker series and any slot series added later, plus series
            // registered on the indicator outside this class.
            if (bar < 0) return;

            // Setze alle sichtbaren Data-Serien im Main Indikator auf 0
            foreach (var ds in _indicator.DataSeries)
            {
                if (ds is ValueDataSeries vds)
                {
                    SafeSet(vds, bar, 0m);
                }
            }
        }

        /// <summary>
        /// Updatet die SignalEngine-Referenz und zeichnet ALLE Signale neu.
        /// Wird nach Parameter-Änderung aufgerufen, damit die Slot-Indizes neu zugewiesen werden.
        /// </summary>
        public void SetSignalEngine(SignalEngine? engine)
        {
            // Every index of every marker series is zeroed rather than cleared. The series keep
            // their length, and arrows from the previous engine disappear from all bars.
            _signalEngine = engine;
            
            // Lösche ALLE Signal-Pfeile komplett vom Chart (inkl. bereits gerenderter Bars)
            foreach (var ds in _longSeriesByType.Values) {
                for (int i = 0; i < ds.Count; i++) SafeSet(ds, i, 0m);
            }
            foreach (var ds in _shortSeriesByType.Values) {
                for (int i = 0; i < ds.Count; i++) SafeSet(ds, i, 0m);
            }
            for (int i = 0; i < _clusterLongSeries.Count; i++) SafeSet(_clusterLongSeries, i, 0m);
            for (int i = 0; i < _clusterShortSeries.Count; i++) SafeSet(_clusterShortSeries, i, 0m);
            for (int i = 0; i < _supraLongSeries.Count; i++) SafeSet(_supraLongSeries, i, 0m);
            for (int i = 0; i < _supraShortSeries.Count; i++) SafeSet(_supraShortSeries, i, 0m);
            
            // A null engine leaves the chart with no markers until one is set again.
            if (engine == null) return;
            
            // Zeichne ALLE gespeicherten Signale neu in die bereits existierenden DataSeries
            var signalsByBar = engine.Signals.GroupBy(s => s.BarIndex).ToList();
            foreach (var barGroup in signalsByBar)
            {
                var bar = barGroup.Key;
                var signals = barGroup.ToList();
                
                // Grouping by bar index keeps the engine's order within each bar, so the first
                // signal in a group is the earliest one in the engine's list.
                var otherSignals   = signals.Where(s => s.Type != "CLUSTER" && s.Type != "SUPRA").ToList();
                var clusterSignals = signals.Where(s => s.Type == "CLUSTER").ToList();
                var supraSignals   = signals.Where(s => s.Type == "SUPRA").ToList();
                
                var filtered = otherSignals.GroupBy(s => new { s.Type, s.Direction, s.Price })
                                            .Select(g => g.First())
                                            .ToList();
                // Grouping a non-empty list never gives an empty one, so this fallback never takes
                // effect.
                if (filtered.Count == 0 && otherSignals.Count > 0)
                    filtered = otherSignals;
                 
                // Signals equal in Type, Direction and Price have been collapsed to the first one.
                // Arrows here keep list order instead of being sorted by type, so the stacking can
                // differ from what Render produces for the same bar.
                var longSignals  = filtered.Where(s => s.Direction > 0).ToList();
                var shortSignals = filtered.Where(s => s.Direction < 0).ToList();

                // Normale Pfeile in ihre bereits existierenden DataSeries setzen
                decimal? longBase = null, shortBase = null;
                if (longSignals.Count > 0)
                {
                    var longBarMin  = longSignals.Min(s => s.Price);
                    var firstLongY  = longBarMin - _p.AbstandZuKerzen * _tickSize;
                    longBase = firstLongY - (longSignals.Count - 1) * _p.PfeilAbstand * _tickSize;
                    for (int slot = 0; slot < longSignals.Count; slot++)
                    {
                        var sig = longSignals[slot];
                        // Same spacing as PlaceArrowGroup: slot 0 sits AbstandZuKerzen ticks below
                        // the lowest price, and each further slot sits PfeilAbstand ticks lower.
                        var y   = firstLongY - slot * _p.PfeilAbstand * _tickSize;
                        var col = GetColorBySignalType(sig.Type);
                        // Because everything was zeroed above, the first signal of a type at a bar
                        // lands in the base series, and a second one lands in the "type_1" series,
                        // created if absent.
                        var dsT = GetFreeSeries(_longSeriesByType, sig.Type, isLong: true, bar);
                        // Setting the colour recolours that series on every bar, which is harmless
                        // because a slot series only ever holds one type.
                        dsT.Color = col;
                        SafeSet(dsT, bar, y);
                    }
                }
                
                if (shortSignals.Count > 0)
                {
                    var shortBarMax = shortSignals.Max(s => s.Price);
                    var firstShortY = shortBarMax + _p.AbstandZuKerzen * _tickSize;
                    shortBase = firstShortY + (shortSignals.Count - 1) * _p.PfeilAbstand * _tickSize;
                    for (int slot = 0; slot < shortSignals.Count; slot++)
                    {
                        var sig = shortSignals[slot];
                        decimal y = firstShortY + slot * _p.PfeilAbstand * _tickSize;
                        var col = GetColorBySignalType(sig.Type);
                        var dsT = GetFreeSeries(_shortSeriesByType, sig.Type, isLong: false, bar);
                        dsT.Color = col;
                        SafeSet(dsT, bar, y);
                    }
                }
                
                // Cluster-Pfeile: placed as in Render, only while clusters are on, and
                // SignalClusterAbstand ticks beyond the last stacked arrow (or the signal's price).
                if (_p.SignalClusterAktivieren)
                foreach (var cs in clusterSignals)
                {
                    // Cluster signals are not deduplicated, so several in one direction overwrite
                    // the same bar value.
                    if (cs.Direction > 0)
                        SafeSet(_clusterLongSeries, bar, (longBase ?? cs.Price) - _p.SignalClusterAbstand * _tickSize);
                    else if (cs.Direction < 0)
                        SafeSet(_clusterShortSeries, bar, (shortBase ?? cs.Price) + _p.SignalClusterAbstand * _tickSize);
                }
                
                // Supra-Pfeile
                foreach (var ss in supraSignals)
                {
                    // Supra signals are replayed at their exact price with no warm-up check, same
                    // as in Render.
                    if (ss.Direction > 0) 
                        SafeSet(_supraLongSeries, bar, ss.Price);
                    else if (ss.Direction < 0) 
                        SafeSet(_supraShortSeries, bar, ss.Price);
                }
            }
        }
        
        /// <summary>
        /// Löscht ALLE Signal-Pfeil-DataSeries (nur die Werte, nicht die Kerzen).
        /// Wird vor dem Neuberechnen von Signalen verwendet, damit gelöschte Signale auch verschwinden.
        /// </summary>
        public void ClearArrowSeries()
        {
            // Only the per-type arrow series, including numbered slots, are emptied. Cluster and
            // supra markers keep their values.
            foreach (var ds in _longSeriesByType.Values)   ds.Clear();
            foreach (var ds in _shortSeriesByType.Values) ds.Clear();
        }
        
        /// <summary>
        /// Löscht nur Pfeil-DataSeries für einen spezifischen Signaltyp.
        /// Wird verwendet wenn ein neuer Pfeil vom Typ am selben Bar platziert wird.
        /// </summary>
        public void ClearArrowSeriesForType(string signalType)
        {
            // Null, empty or whitespace types do nothing. Matching is case-insensitive through the
            // lowercase key.
            if (string.IsNullOrWhiteSpace(signalType)) return;
            
            // Lösche alle Suffix-Varianten des Typs (z.B. "delta", "delta_1", "delta_2", etc.)
            var typeKey = signalType.ToLowerInvariant();
            
            // Finde alle Keys die mit diesem Typ beginnen
            foreach (var key in _longSeriesByType.Keys.ToList())
            {
                // The type's own key and its numbered slots: "delta" clears "delta_1" and
                // "delta_2" but not "deltaturnaround".
                if (key == typeKey || key.StartsWith(typeKey + "_"))
                    _longSeriesByType[key].Clear();
            }
            
            // The same key rule is applied to the short-arrow map.
            foreach (var key in _shortSeriesByType.Keys.ToList())
            {
                if (key == typeKey || key.StartsWith(typeKey + "_"))
                    _shortSeriesByType[key].Clear();
            }
        }

        /// <summary>
        /// Aktualisiert die Cluster-Pfeil-Farben bei Parameter-Änderung.
        /// </summary>
        public void UpdateClusterColors()
        {
            // The colour is series-wide, so cluster dots already drawn take the new colour as
            // well.
            var color = ToMedia(_p.SignalClusterFarbe);
            
            // Aktualisiere Chart-Pfeil-Farben
            _clusterLongSeries.Color  = color;
            _clusterShortSeries.Color = color;
        }

        private static System.Windows.Media.Color WithOpacity(System.Windows.Media.Color color, double opacity)
        {
            var a = (byte)(255 * opacity);
            return System.Windows.Media.Color.FromArgb(a, color.R, color.G, color.B);
        }

        /// <summary>
        /// The alpha is scaled and truncated by the byte cast, while RGB is kept. Example: A 255 ×
        /// 0.6 gives 153.
        /// </summary>
        internal static System.Windows.Media.Color ScaleAlpha(System.Windows.Media.Color color, double factor)
            => System.Windows.Media.Color.FromArgb((byte)(color.A * factor), color.R, color.G, color.B);

        /// <summary>
        /// Copies all four ARGB channels from the System.Drawing colour held by the parameters into
        /// the WPF colour type the series use.
        /// </summary>
        private static System.Windows.Media.Color ToMedia(System.Drawing.Color drawingColor)
            => System.Windows.Media.Color.FromArgb(drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B);

        # region private helpers


        /// <summary>SafeSet: ArgumentOutOfRangeException bei Weekend-Gaps vermeiden.</summary>
        private static void SafeSet(ValueDataSeries series, int bar, decimal value)
        {
            // Negative bars are ignored, and writes beyond the series' range are dropped silently,
            // so marker writes never throw out of Render or SetSignalEngine.
            if (bar < 0) return;
            try { series[bar] = value; }
            catch (ArgumentOutOfRangeException) { }
        }

        /// <summary>
        /// Liefert den ersten freien Long/Short-Slot für einen Typ am Bar.
        /// Freier Slot = Wert ist 0 (nicht gesetzt). Wenn alle Slots belegt, wird ein neuer angelegt.
        /// </summary>
        private ValueDataSeries GetFreeSeries(Dictionary<string, ValueDataSeries> map, string signalType, bool isLong, int bar)
        {
            // Tries slot keys in order: "delta", "delta_1", "delta_2" and so on. A slot is free
            // when the series has no element at bar or its value there is 0. The first free slot
            // is returned; if a key is missing, a new series is created, registered on the
            // indicator and stored in the map.
            var baseKey = signalType.ToLowerInvariant();
            int idx = 0;
            while (true)
            {
                var key = idx == 0 ? baseKey : $"{baseKey}_{idx}";
                if (!map.TryGetValue(key, out var ds))
                {
                    // Anlegen wenn fehlt
                    ds = new ValueDataSeries($"{signalType}{(idx == 0 ? string.Empty : $"_{idx}")}_{(isLong ? "Long" : "Short")}")
                    {
                        VisualType = isLong ? VisualMode.UpArrow : VisualMode.DownArrow,
                        Width = 3,
                        ShowZeroValue = false,
                        Color = GetColorBySignalType(signalType)
                    };
                    _indicator.DataSeries.Add(ds);
                    map[key] = ds;
                    return ds;
                }
                // Aktuelle Bar noch frei? dann diesen Slot nehmen
                var hasValue = bar < ds.Count && ds[bar] != 0m;
                if (!hasValue) return ds;
                idx++;
            }
        }
        #endregion

        // ── Layout & Render Helpers ──────────────────────────────────────────────
        /// <summary>Platziert eine Gruppe von Pfeilen (alle unter oder alle über dem Bar).</summary>
        private void PlaceArrowGroup(List<SignalDto> list, Dictionary<string, ValueDataSeries> map, bool isLong, int bar)
        {
            // An empty group writes nothing, so the zeroing done earlier in Render stays in place.
            if (list.Count == 0) return;

            // Basis: unter dem niedrigsten Signalpreis (Long) oder über dem höchsten (Short)
            decimal firstY = isLong
                ? (list.Min(s => s.Price)) - _p.AbstandZuKerzen * _tickSize
                : (list.Max(s => s.Price)) + _p.AbstandZuKerzen * _tickSize;

            for (int slot = 0; slot < list.Count; slot++)
            {
                var sig = list[slot];
                var key = sig.Type.ToLowerInvariant();
                // A "cluster" entry here still uses up its slot number, leaving a gap in the
                // spacing. Render filters clusters out before calling this method.
                if (key == "cluster") continue;

                var ds = GetFreeSeries(map, sig.Type, isLong, bar);
                // Long arrows step downward and short arrows upward from firstY. Example: three
                // longs with firstY 4489, PfeilAbstand 6 and tick 0.25 land at 4489, 4487.5 and
                // 4486.
                var y = firstY + (isLong ? -slot : slot) * _p.PfeilAbstand * _tickSize;
                SafeSet(ds, bar, y);
            }
        }
    }
}
