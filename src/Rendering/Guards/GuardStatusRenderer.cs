// Guard-Status-Panel für Chart-Rendering
using System;
using System.Drawing;
using OFT.Rendering.Context;
using OFT.Rendering.Tools;
using ATAS.Indicators;
using ATAS_Indikator.CrossMarket;
using ATAS_Indikator.Rendering.Common;

namespace ATAS_Indikator.Rendering.Guards;

/// <summary>
/// Draws a panel listing the active guards from IGuardDataSource, each with a red dot and red text
/// when blocked, green otherwise. Its width comes from the widest measured entry text. It sits at
/// the top of the chart, left of the cross-market panel when cross-market is enabled, or in that
/// panel's slot when it is not. Both positions recompute the legend and cross-market layout
/// formulas rather than reading those renderers. Nothing is drawn when there are no active guards.
/// </summary>
internal sealed class GuardStatusRenderer : RendererBase
{
    private readonly IGuardDataSource _source;
    private readonly CrossMarketSettings _crossMarketSettings;
    
    public GuardStatusRenderer(Indicator indicator, IGuardDataSource source, CrossMarketSettings crossMarketSettings)
        : base(indicator)
    {
        // Both dependencies are required; a null fails at construction instead of at the first
        // render.
        _source = source ?? throw new ArgumentNullException(nameof(source));
        _crossMarketSettings = crossMarketSettings ?? throw new ArgumentNullException(nameof(crossMarketSettings));
    }

    protected override void OnRender(RenderContext ctx)
    {
        var entries = _source.GetActiveGuards();
        if (entries.Count == 0) return;

        var region = ((ExtendedIndicator)Indicator).Container.Region;
        int chartWidth = region.Width;

        int pad = ResolutionScaler.ScalePadding(chartWidth, 10);
        int lh = ResolutionScaler.ScaleLineHeight(chartWidth, 24);
        int icon = ResolutionScaler.ScaleIconSize(chartWidth, 12);
        int spaceAfterIcon = ResolutionScaler.ScalePadding(chartWidth, 8);

        var fnt = ResolutionScaler.CreateScaledFont(chartWidth, "Arial", 10);

        int maxTextWidth = 0;
        foreach (var entry in entries)
        {
            var textSize = ctx.MeasureString(entry.Text, fnt);
            maxTextWidth = Math.Max(maxTextWidth, textSize.Width); // Actual text width
        }

        // Example at width 1920: pad 8, icon 10 and gap 6, so a widest text of 120 px gives
        // 8+10+6+120+8 = 152.
        int panelWidth = pad + icon + spaceAfterIcon + maxTextWidth + pad; // icon + gap + max text + margins
        int panelHeight = entries.Count * lh + 2 * pad;

        // Feste Position - links neben CrossMarket
        int left;
        int y;
        int marginFromRight = ResolutionScaler.ScaleMargin(chartWidth, 20);
        int yStart = marginFromRight;

        int panelSpacing = ResolutionScaler.ScaleSpacing(chartWidth, 20);

        try {
            int legendWidth = ResolutionScaler.ScalePanelWidth(chartWidth, 280);
            int crossMarketWidth = ResolutionScaler.ScalePanelWidth(chartWidth, 250);
            int legendLeftEdge = region.Width - legendWidth - marginFromRight;

            bool crossMarketActive = _crossMarketSettings.Aktivieren;

            if (crossMarketActive)
            {
                // Position guard to the LEFT of cross-market (with scaled spacing)
                int crossMarketLeftEdge = legendLeftEdge - crossMarketWidth - panelSpacing;
                // Example at width 1920: legendLeftEdge is 1665 and crossMarketLeftEdge is 1436,
                // matching the cross-market panel's left, so a 152 px panel starts at 1267.
                // Math.Max keeps the panel at least the margin from the left edge on narrow
                // charts, where it may then overlap.
                left = Math.Max(marginFromRight, crossMarketLeftEdge - panelWidth - panelSpacing);

            }
            else
            {
                // Position guard where cross-market would be
                left = Math.Max(marginFromRight, legendLeftEdge - panelWidth - panelSpacing);
            }

            y = yStart;
        }
        catch {
            // If the layout throws, the panel falls back to the top-left margin.
            left = marginFromRight;
            y = yStart;
        }

        // Hintergrund + Rand
        var panel = new Rectangle(left, y, panelWidth, panelHeight);
        ctx.FillRectangle(BackgroundColor, panel);
        // The border is drawn as four separate lines around the same rectangle that was filled.
        ctx.DrawLine(RenderPens.Gray, left, y, left + panelWidth, y);
        ctx.DrawLine(RenderPens.Gray, left, y, left, y + panelHeight);
        ctx.DrawLine(RenderPens.Gray, left + panelWidth, y, left + panelWidth, y + panelHeight);
        ctx.DrawLine(RenderPens.Gray, left, y + panelHeight, left + panelWidth, y + panelHeight);

        // Guard-Einträge
        y = y + pad;
        // Each row is lh tall. The dot is centered by (lh - icon) / 2, e.g. 5 px down for lh 20
        // and icon 10, and the text starts after pad, icon and gap.
        foreach (var entry in entries)
        {
            // Draw status circle first
            var iconRect = new Rectangle(left + pad, y + (lh - icon) / 2, icon, icon);
            var circleColor = entry.IsBlocked ? RedColor : GreenColor;
            ctx.FillEllipse(circleColor, iconRect);

            // Text after circle with gap
            int textX = left + pad + icon + spaceAfterIcon;
            var textColor = entry.IsBlocked ? RedColor : GreenColor;
            ctx.DrawString(entry.Text, fnt, textColor, textX, y);

            y += lh;
        }
    }



    // Guard-spezifische Farben
    static readonly Color GreenColor = Color.FromArgb(255, 0, 217, 0);
    static readonly Color RedColor = Color.FromArgb(255, 255, 0, 0);
    static readonly Color BackgroundColor = Color.FromArgb(25, 66, 66, 66);
}
