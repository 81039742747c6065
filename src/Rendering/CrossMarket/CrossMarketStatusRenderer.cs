// Chart-Rendering-Panel für die LIVE-Freigabe (CrossMarket).
using System;
using System.Drawing;
using System.Collections.Generic;
using OFT.Rendering.Context;
using OFT.Rendering.Tools;
using ATAS.Indicators;
namespace ATAS_Indikator.Rendering.CrossMarket;

/// <summary>
/// Draws a small status panel for the cross-market release on each render, to the left of the
/// legend. It reads the shared CrossMarketBus state (open flag, last signal time, remaining bars)
/// and the settings wrapper, and builds two to four text lines. It then sizes and places the panel
/// with ResolutionScaler, using the legend's width and margin formulas so the panels line up.
/// Nothing is drawn when cross-market is off or the bar index falls outside the time list.
/// </summary>
internal sealed class CrossMarketStatusRenderer : RendererBase
{
    private readonly ATAS_Indikator.CrossMarket.CrossMarketSettings _settings;
    private readonly IReadOnlyList<DateTime> _times;
    public CrossMarketStatusRenderer(Indicator indicator,
                                     ATAS_Indikator.CrossMarket.CrossMarketSettings settings,
                                     IReadOnlyList<DateTime> times) : base(indicator)
    {
        _settings = settings;
        _times = times;
    }

    protected override void OnRender(RenderContext ctx)
    {
        if (!_settings.Aktivieren) return;

        int idx = Indicator.CurrentBar - 1;
        // idx is one less than CurrentBar; an empty or shorter _times list returns here, which
        // also keeps the indexing below in range.
        if (idx < 0 || idx >= _times.Count) return;

        // Konvertiere Bar-Zeit zu UTC
        DateTime barTimeUtc = _times[idx].ToUniversalTime();
        DateTime now = DateTime.UtcNow;

        // Verwende aktuelle Zeit, da _times[idx] oft nur das Datum enthält: a last bar within a
        // day of now is the live one, however long its bars; an older chart counts in bar time.
        DateTime nowForTiming = Math.Abs((now - barTimeUtc).TotalDays) < 1 ? now : barTimeUtc;
        
        bool currentOpen   = ATAS_Indikator.CrossMarket.CrossMarketBus.GetOpen();
        // secondsLeft stays -1 until a signal time exists. With ZeitfensterSek 60 and a signal 15
        // s before nowForTiming it becomes 45, and it never drops below 0.
        double secondsLeft = -1;
        int candlesElapsed = -1;

        // Berechnen von Zeit- und Kerzenfenster
        if (_settings.ZeitfensterAktiv && _settings.ZeitfensterSek > 0 && ATAS_Indikator.CrossMarket.CrossMarketBus.LastSignalUtc != DateTime.MinValue)
            secondsLeft = Math.Max(0, _settings.ZeitfensterSek - (nowForTiming - ATAS_Indikator.CrossMarket.CrossMarketBus.LastSignalUtc).TotalSeconds);

        if (_settings.KerzenfensterAktiv && _settings.AnzahlKerzen > 0)
        {
            int remaining = ATAS_Indikator.CrossMarket.CrossMarketBus.RemainingBars;
            // Example: AnzahlKerzen 5 and RemainingBars 2 give 3 elapsed; a RemainingBars above
            // the setting clamps to 0.
            candlesElapsed = Math.Max(0, _settings.AnzahlKerzen - remaining);
        }

        // Textzeilen
        var lines = new List<string>
        {
            "Modus : " + _settings.Modus,
            "Freigabe : " + (currentOpen ? "AN" : "AUS")
        };

        // Window lines show only on a receiver with an open release; an open release with no
        // recorded signal time prints -1s.
        if (_settings.IstEmpfaenger && currentOpen)
        {
            if (_settings.ZeitfensterAktiv && _settings.ZeitfensterSek > 0)
                lines.Add($"Zeit : {secondsLeft:0}s/{_settings.ZeitfensterSek}s");
            if (_settings.KerzenfensterAktiv && _settings.AnzahlKerzen > 0)
                lines.Add($"Kerzen : {candlesElapsed}/{_settings.AnzahlKerzen}");
        }

        // Panel links neben der Legende
        var region = ((ExtendedIndicator)Indicator).Container.Region;
        int chartWidth = region.Width;
        int pad = ATAS_Indikator.Rendering.Common.ResolutionScaler.ScalePadding(chartWidth, 8);
        int lh  = ATAS_Indikator.Rendering.Common.ResolutionScaler.ScaleLineHeight(chartWidth, 20);
        int panelWidth = ATAS_Indikator.Rendering.Common.ResolutionScaler.ScalePanelWidth(chartWidth, 250);
        int panelHeight = lines.Count * lh + pad * 2;
        var fnt = ATAS_Indikator.Rendering.Common.ResolutionScaler.CreateScaledFont(chartWidth, "Arial", 10);

        int rightMargin = ATAS_Indikator.Rendering.Common.ResolutionScaler.ScaleSpacing(chartWidth, 20);
        int legendWidth = ATAS_Indikator.Rendering.Common.ResolutionScaler.ScalePanelWidth(chartWidth, 280);
        // Example at width 1920 (scale 0.85): legendWidth 238 and rightMargin 17 give
        // legendLeftEdge 1665, and left is 1665 - 212 - 17 = 1436. The guard panel repeats this
        // formula to sit left of this one.
        int legendLeftEdge = region.Width - legendWidth - rightMargin;
        int left = legendLeftEdge - panelWidth - rightMargin;
        int topMargin = rightMargin;
        var panel = new Rectangle(left, topMargin, panelWidth, panelHeight);

        ctx.FillRectangle(Bg, panel);
        ctx.DrawRectangle(RenderPens.Gray, panel);

        int y = topMargin + pad;
        foreach (var l in lines)
        {
            // Only the Freigabe line is colored by the open state; the others are white.
            Color col = l.StartsWith("Freigabe") ? (currentOpen ? Green : Red) : Color.White;
            ctx.DrawString(l, fnt, col, left + pad, y);
            y += lh;
        }
    }

    /// <summary>
    /// Alpha 25 of 255 leaves the background mostly transparent.
    /// </summary>
    static readonly Color Bg     = Color.FromArgb(25, 66, 66, 66);
    static readonly Color Green  = Color.FromArgb(255, 0, 217, 0);
    static readonly Color Red    = Color.FromArgb(255, 255, 0, 0);
}
