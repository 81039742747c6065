using ATAS_Indikator.Core.Models;

namespace ATAS_Indikator.Trading
{
    /// <summary>
    /// In-process hub for a trading panel: keeps the latest channel lines and legend layout so
    /// that a reader can get them.
    /// </summary>
    public static class TradingSignalBus
    {
        private static readonly object _lock = new();

        public static ChannelLinesDto LatestChannelLines { get; private set; }
        public static UiRectDto LatestLegendLayout { get; private set; }

        public static void Publish(ChannelLinesDto lines)
        {
            lock (_lock) LatestChannelLines = lines;
        }

        public static void NotifyLegendLayout(UiRectDto rect)
        {
            lock (_lock) LatestLegendLayout = rect;
        }
    }
}
