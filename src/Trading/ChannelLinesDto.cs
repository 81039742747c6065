/*
 * Carries channel 1's seven line prices at the rendered bar as a plain mutable object that
 * TradingSignalBus.Publish stores for a reader to take.
 */
namespace ATAS_Indikator.Trading
{
    /// <summary>Channel 1 lines at the rendered bar; 0 means "no line".</summary>
    public class ChannelLinesDto
    {
        public decimal UpperInner { get; set; }
        public decimal UpperMiddle { get; set; }
        public decimal UpperOuter { get; set; }
        public decimal LowerInner { get; set; }
        public decimal LowerMiddle { get; set; }
        public decimal LowerOuter { get; set; }
        public decimal ChannelCenter { get; set; }
    }
}
