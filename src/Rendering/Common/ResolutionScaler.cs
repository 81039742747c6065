using System;

using OFT.Rendering.Tools;

namespace ATAS_Indikator.Rendering.Common;

/// <summary>
/// Resolution-aware sizing service for indicator rendering
/// Handles scaling of UI elements based on chart resolution
/// </summary>
public static class ResolutionScaler
{
    // Resolution breakpoint constants
    private const int SMALL_WIDTH = 1920;
    private const int MEDIUM_WIDTH = 2560;

    /// <summary>
    /// Get scale factor based on chart width
    /// </summary>
    public static float GetScaleFactor(int chartWidth)
    {
        if (chartWidth <= SMALL_WIDTH) return 0.85f;    // 1080p - normal/reduced
        if (chartWidth <= MEDIUM_WIDTH) return 1.0f;    // 1440p - standard
        return 1.25f;                                   // 4K+ - enlarged
    }

    /// <summary>
    /// Scale panel width based on resolution
    /// </summary>
    public static int ScalePanelWidth(int chartWidth, int baseWidth = 280)
    {
        float scale = GetScaleFactor(chartWidth);
        // The cast truncates: 280*0.85 = 238, and 10*0.85 = 8.5 becomes 8.
        return (int)(baseWidth * scale);
    }

    /// <summary>
    /// Scale spacing based on resolution
    /// </summary>
    public static int ScaleSpacing(int chartWidth, int baseSpacing = 20)
    {
        float scale = GetScaleFactor(chartWidth);
        return (int)(baseSpacing * scale);
    }

    /// <summary>
    /// Scale padding based on resolution
    /// </summary>
    public static int ScalePadding(int chartWidth, int basePadding = 10)
    {
        float scale = GetScaleFactor(chartWidth);
        return (int)(basePadding * scale);
    }

    /// <summary>
    /// Scale line height based on resolution
    /// </summary>
    public static int ScaleLineHeight(int chartWidth, int baseLineHeight = 24)
    {
        float scale = GetScaleFactor(chartWidth);
        return (int)(baseLineHeight * scale);
    }

    /// <summary>
    /// Create scaled font
    /// </summary>
    public static RenderFont CreateScaledFont(int chartWidth, string fontName = "Arial", int baseFontSize = 10)
    {
        float scale = GetScaleFactor(chartWidth);
        // Font size never drops below 8; at 0.85 a base of 10 gives 8.
        int scaledSize = Math.Max(8, (int)(baseFontSize * scale));
        return new RenderFont(fontName, scaledSize);
    }

    /// <summary>
    /// Scale icon/marker size
    /// </summary>
    public static int ScaleIconSize(int chartWidth, int baseIconSize = 12)
    {
        float scale = GetScaleFactor(chartWidth);
        return (int)(baseIconSize * scale);
    }

    /// <summary>
    /// Scale margin from chart edges
    /// </summary>
    public static int ScaleMargin(int chartWidth, int baseMargin = 20)
    {
        float scale = GetScaleFactor(chartWidth);
        return (int)(baseMargin * scale);
    }

    /// <summary>
    /// Get resolution info for debugging
    /// </summary>
    public static string GetScaleInfo(int chartWidth)
    {
        float scale = GetScaleFactor(chartWidth);
        string res = chartWidth <= SMALL_WIDTH ? "1080p" :
                     chartWidth <= MEDIUM_WIDTH ? "1440p" : "4K+";
        return $"Resolution: {res} (Width: {chartWidth}px, Scale: {scale:F2}x)";
    }
}
