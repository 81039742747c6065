using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ATAS.Indicators.Drawing;
using ATAS_Indikator.Core.Interfaces;
using ATAS_Indikator.UI;
using Utils.Common.Logging;


namespace ATAS_Indikator.Guards
{
    /// <summary>
    /// Guard, der Signale blockiert, abhängig davon, ob der Close-Preis in einer gelben Zone liegt.
    /// 
    /// LOGIK (mit optionaler Invertierung):
    /// - Default (Invert=false): Guard AKTIV nach Eintritt in eine gelbe Zone (gemäß Richtung)
    /// - Invertiert (Invert=true): Guard AKTIV wenn Preis außerhalb der gelben Zonen
    /// 
    /// Blockierung bleibt bestehen bis Preis die Zone verlässt.
    /// Erst beim Reentry wird neu evaluiert.
    /// </summary>
    public sealed class HighlightYGuard : BaseGuard, IIntrabarGuard
    {
        private readonly ATAS.Indicators.Indicator _indicator;
        private readonly ParameterDefinitions _p;
        private readonly IReadOnlyList<decimal> _closes;
        private readonly IReadOnlyList<DateTime> _times;
        
        // Cache für gelbe Zonen
        private readonly List<(decimal min, decimal max)> _zones = new();
        /// <summary>
        /// Far below any bar index so the first Update always loads the zones.
        /// </summary>
        private int _lastZoneRefreshBar = -9999;
        
        // Tracking von blockierten Bars
        private readonly HashSet<int> _blockedBars = new();
        private decimal _prevClose = 0m;
        
        // State
        private bool _isBlockedCurrentBar = false;
        // Lockere Blockierung - einmal getriggert, bleibt aktiv bis Zone verlassen wird
        private bool _blockingActive = false;

        public HighlightYGuard(
            ATAS.Indicators.Indicator indicator,
            ParameterDefinitions p,
            IReadOnlyList<decimal> closes,
            IReadOnlyList<DateTime> times)
        {
            _indicator = indicator ?? throw new ArgumentNullException(nameof(indicator));
            _p = p ?? throw new ArgumentNullException(nameof(p));
            _closes = closes ?? throw new ArgumentNullException(nameof(closes));
            _times = times ?? throw new ArgumentNullException(nameof(times));
        }

        public override string Name => "HighlightY";

        public override void Update(int barIndex)
        {
            // Reset bei jedem neuen Update
            _isBlockedCurrentBar = false;
            // Recomputing a bar clears its earlier verdict first, so repeated updates of the live
            // bar do not keep a stale block.
            _blockedBars.Remove(barIndex);
            
            // Bar 0 has no previous close, so entry direction cannot be judged.
            if (!_p.GuardHighlightY || barIndex < 1) return;
            if (barIndex >= _closes.Count) return;

            decimal close = _closes[barIndex];
            decimal prevClose = _closes[barIndex - 1];

            // Zonen-Cache-Refresh (alle 10 Bars)
            if (barIndex - _lastZoneRefreshBar >= 10 || _zones.Count == 0)
            {
                _zones.Clear();
                foreach (HorizontalChannel channel in _indicator.ChartInfo.DrawingObjectsListInfo.HorizontalChannels)
                {
                    try
                    {
                        string channelColor;
                        try
                        {
                            // Read by reflection because a Pen property may not exist on every
                            // channel type; any failure falls back to the background colour.
                            var penProperty = channel.GetType().GetProperty("Pen");
                            var pen = penProperty?.GetValue(channel);
                            if (pen != null)
                            {
                                var colorProperty = pen.GetType().GetProperty("Color");
                                channelColor = colorProperty?.GetValue(pen) is Color penColor
                                    ? $"#{penColor.ToArgb():X8}"
                                    : $"#{channel.Background.ToArgb():X8}";
                            }
                            else
                            {
                                channelColor = $"#{channel.Background.ToArgb():X8}";
                            }
                        }
                        catch
                        {
                            channelColor = $"#{channel.Background.ToArgb():X8}";
                        }

                        // Both sides are formatted as #AARRGGBB, so a zone only matches when alpha
                        // also equals the configured colour.
                        var targetColor = $"#{_p.HighlightYColor.A:X2}{_p.HighlightYColor.R:X2}{_p.HighlightYColor.G:X2}{_p.HighlightYColor.B:X2}";
                        if (!string.Equals(channelColor, targetColor, StringComparison.OrdinalIgnoreCase))
                            continue;

                        // Channels with NaN or infinite prices are skipped so they cannot produce
                        // unbounded zones.
                        if (double.IsNaN((double)channel.FirstPrice) || double.IsInfinity((double)channel.FirstPrice) ||
                            double.IsNaN((double)channel.SecondPrice) || double.IsInfinity((double)channel.SecondPrice))
                            continue;

                        // Channel prices may be drawn in either order; min/max normalises them.
                        var zoneMin = Math.Min(channel.FirstPrice, channel.SecondPrice);
                        var zoneMax = Math.Max(channel.FirstPrice, channel.SecondPrice);
                        _zones.Add((zoneMin, zoneMax));
                    }
                    catch
                    {
                    }
                }
                _lastZoneRefreshBar = barIndex;
                if (_p.DebugLogging)
                    LoggerHelper.LogInfo(_indicator, $"[HIGHLIGHT-Y-GUARD] {_zones.Count} Zonen gefunden");
            }

            // With no zones the lock state stays as it was and the bar is not blocked.
            if (_zones.Count == 0) return;

            // Prüfe ob akt. Close in einer gelben Zone liegt
            bool currentlyInZone = false;
            foreach (var (minV, maxV) in _zones)
            {
                if (close >= minV && close <= maxV)
                {
                    currentlyInZone = true;
                    
                    // Wenn bereits aktiv, bleibt der Block bis zum Verlassen der Zone bestehen
                    if (_blockingActive)
                    {
                        // Zone noch aktiv - Block bleibt bestehen
                        break;
                    }
                    
                    // NEUER Block: Prüfe Eintritts-Bedingung basierend auf Direction
                    bool fromAbove = prevClose > maxV;      // Von oben kommend
                    // Entry counts only if the previous close lay fully outside this zone; a close
                    // already inside never starts a block.
                    bool fromBelow = prevClose < minV;    // Von unten kommend
                    
                    bool shouldBlock = _p.HighlightYDirection switch
                    {
                        HighlightYDirection.VonOben => fromAbove,
                        HighlightYDirection.VonUnten => fromBelow,
                        _ => fromAbove || fromBelow
                    };
                    
                    if (shouldBlock)
                    {
                        _blockingActive = true;
                        if (_p.DebugLogging)
                            LoggerHelper.LogInfo(_indicator, $"[HIGHLIGHT-Y-GUARD] Block gestartet - Zone {minV:F2}-{maxV:F2} (Bar {barIndex})");
                    }
                    // Only the first matching zone is judged, even when zones overlap.
                    break;
                }
            }

            // Block beenden wenn Zone verlassen
            if (_blockingActive && !currentlyInZone)
            {
                _blockingActive = false;
                if (_p.DebugLogging)
                    LoggerHelper.LogInfo(_indicator, $"[HIGHLIGHT-Y-GUARD] Block beendet (Bar {barIndex})");
            }

            // Signal-Freigabe basierend auf Invert-Parameter:
            // - Default (Invert=false): Block wenn aktiv
            // - Invertiert (Invert=true): Block wenn außerhalb der Zonen
            _isBlockedCurrentBar = _p.HighlightYInvert 
                ? !currentlyInZone  // Invertiert: Block wenn außerhalb
                : _blockingActive;  // Default: Block wenn aktiv

            // In invert mode the block depends only on being outside the zones; the entry lock is
            // still tracked but not used.
            if (_isBlockedCurrentBar)
                _blockedBars.Add(barIndex);
            
            // Stored but not read anywhere in this class.
            _prevClose = close;
        }

        public override bool IsActive(int barIndex) => _blockedBars.Contains(barIndex);

        public void UpdateTick(int barIndex, decimal lastPrice)
        {
            // Ticks use the zones cached by the last bar Update; before the first refresh nothing
            // is in a zone.
            if (!_p.GuardHighlightY || barIndex < 0 || barIndex >= _closes.Count) return;
            
            // Aktualisiere Blockierung basierend auf Tick-Preis
            var inZone = _zones.Any(z => lastPrice >= z.min && lastPrice <= z.max);
            
            if (_p.HighlightYInvert)
            {
                // Ticks can only add a block in invert mode; a bar Update is needed to lift it.
                if (!inZone) _blockedBars.Add(barIndex);
            }
            else
            {
                // Unlike bar updates, a tick inside any zone starts the lock regardless of entry
                // direction.
                if (inZone)
                {
                    if (!_blockingActive)
                    {
                        _blockingActive = true;
                        if (_p.DebugLogging)
                            LoggerHelper.LogInfo(_indicator, $"[HIGHLIGHT-Y-GUARD] Tick-Block gestartet (Bar {barIndex})");
                    }
                    _blockedBars.Add(barIndex);
                }
                else if (_blockingActive)
                {
                    _blockingActive = false;
                    if (_p.DebugLogging)
                        LoggerHelper.LogInfo(_indicator, $"[HIGHLIGHT-Y-GUARD] Tick-Block beendet (Bar {barIndex})");
                }
            }
        }
    }
}
