/*
 * Draws the signal legend in the top-right corner of the chart: one row per active entry from
 * ILegendDataSource, with a dot in the entry's color and white text. The panel width is fixed by
 * ResolutionScaler. Its left x is the reference that the cross-market and guard panels recompute
 * to place themselves further left. After drawing, the panel rectangle is passed to
 * TradingSignalBus. ToMediaColor separately maps a signal-type name to a WPF color by substring.
 */
using ATAS.Indicators;
using OFT.Rendering.Tools;
using OFT.Rendering.Context;
using System.Drawing;

namespace ATAS_Indikator.Rendering.Legend;

internal sealed class LegendRenderer : RendererBase
{
    private readonly ILegendDataSource _source;

    public LegendRenderer(Indicator indicator, ILegendDataSource source)
        : base(indicator) => _source = source;

    // ---------- Daten ----------
    protected override void OnRender(OFT.Rendering.Context.RenderContext ctx)
    {
        var entries = _source.GetActiveEntries();
        // With no active entries nothing is drawn and no layout is sent to the bus.
        if (entries.Count == 0) return;

        // Get the drawing area from the indicator container
        var region = ((ExtendedIndicator)Indicator).Container.Region;
        int chartWidth = region.Width;

        // Resolution-aware sizing
        int pad = Common.ResolutionScaler.ScalePadding(chartWidth, 10);
        int lh  = Common.ResolutionScaler.ScaleLineHeight(chartWidth, 24);
        int icon = Common.ResolutionScaler.ScaleIconSize(chartWidth, 12);
        int spaceAfterIcon = Common.ResolutionScaler.ScaleSpacing(chartWidth, 20);
        int panelWidth = Common.ResolutionScaler.ScalePanelWidth(chartWidth, 280);

        int panelHeight = entries.Count * lh + 2 * pad;
        var fnt = Common.ResolutionScaler.CreateScaledFont(chartWidth, "Arial", 10);

        // Position on the right side of the chart using scaled margin
        int right;
        int y;
        int marginFromRight = Common.ResolutionScaler.ScaleSpacing(chartWidth, 20);
        int yStart = marginFromRight;

        try {
            // right holds the panel's left x. At width 1920 it is 1920 - 238 - 17 = 1665, the same
            // legendLeftEdge the other two panels compute; changing a width or margin here needs
            // the same change there.
            right = region.Width - panelWidth - marginFromRight;
        }
        catch {
            right = Common.ResolutionScaler.ScaleMargin(chartWidth, 20);
        }

        // --- Hintergrund + Rand ---------------------------------
        Color bg = Color.FromArgb(25, 66, 66, 66);
        var panel = new Rectangle(right, yStart, panelWidth, panelHeight);
        ctx.FillRectangle(bg, panel);
        ctx.DrawLine(RenderPens.Gray, right, yStart,          right + panelWidth, yStart);
        ctx.DrawLine(RenderPens.Gray, right, yStart,          right,              yStart + panelHeight);
        ctx.DrawLine(RenderPens.Gray, right + panelWidth, yStart, right + panelWidth, yStart + panelHeight);
        ctx.DrawLine(RenderPens.Gray, right, yStart + panelHeight,right + panelWidth, yStart + panelHeight);

        // ---------- Einträge -------------
        y = yStart + pad;
        foreach (var e in entries)
        {
            Rectangle iconRect = new(right + pad, y + (lh - icon) / 2, icon, icon);
            ctx.FillEllipse(e.Color, iconRect);

            // The text offset adds no icon width, so spaceAfterIcon must cover the dot plus a gap:
            // at width 1920 the dot spans 8 to 18 px and the text starts at 25.
            int textX = right + pad + spaceAfterIcon;
            ctx.DrawString(e.Text, fnt, Color.White, textX, y);

            y += lh;
        }

        // Push legend layout rect to bus for hover detection in TradingPanel
        try {
            // Any exception from the notification is caught and dropped, so the drawn legend is
            // unaffected.
            ATAS_Indikator.Trading.TradingSignalBus.NotifyLegendLayout(new ATAS_Indikator.Core.Models.UiRectDto {
                X = right, Y = yStart, Width = panelWidth, Height = panelHeight
            });
        } catch { }
    }

    // ---------- Helfer ----------
    /// <summary>
    /// Konvertiert "BullishDelta" und andere Signal-Typen in Color
    /// </summary>
    public static System.Windows.Media.Color ToMediaColor(string signalType)
    {
        // signalType must not be null, as ToLower would throw. The order of checks decides
        // overlaps: "CumulativeDelta" skips the first test and ends gray, "DeltaImbalance" turns
        // red before imbalance is tested, and "outside" alone already yields yellow.
        string key = signalType.ToLower();
        
        // Delta-Signale - ROT (255,0,0)
        if (key.Contains("delta") && !key.Contains("cumulative")) 
            return System.Windows.Media.Color.FromRgb(255, 0, 0);
            
        // OutsidePOC Signale - GELB (224,224,0)
        if (key.Contains("outsidepoc") || key.Contains("outside")) 
            return System.Windows.Media.Color.FromRgb(224, 224, 0);
            
        // Exhaustion Signale - VIOLETT (203,175,237)
        if (key.Contains("exhaustion")) 
            return System.Windows.Media.Color.FromRgb(203, 175, 237);
            
        // Imbalance Signale - TÜRKIS (13,214,211)
        if (key.Contains("imbalance")) 
            return System.Windows.Media.Color.FromRgb(13, 214, 211);
            
        // Absorption Signale - MAGENTA (255,0,255)
        if (key.Contains("absorption")) 
            return System.Windows.Media.Color.FromRgb(255, 0, 255);
            
        // Volumetric/BidAsk Signale - HELL-ROT (244,132,129)
        if (key.Contains("bidask") || key.Contains("ratio")) 
            return System.Windows.Media.Color.FromRgb(244, 132, 129);
            
        // Cumulative Delta - GRAU (138,138,138)
        if (key.Contains("cumulative")) 
            return System.Windows.Media.Color.FromRgb(138, 138, 138);

        // Fallback Weiß
        return System.Windows.Media.Color.FromRgb(255, 255, 255);
    }
}
