// Stand-in of the charting platform's SDK (not the real one): linear bar/price to pixel mapping and the
// user's drawings; written from the plug-in's calls.
using System;
using System.Collections.Generic;
using ATAS.Indicators.Drawing;

namespace ATAS.Indicators
{
    public class ChartInfo
    {
        private readonly Indicator _indicator;
        private System.Drawing.Rectangle _region = new System.Drawing.Rectangle(0, 0, 1200, 600);

        internal ChartInfo(Indicator indicator)
        {
            _indicator = indicator;
        }

        // For an ExtendedIndicator this is the Container's region (shared, both ways).
        public System.Drawing.Rectangle Region => _indicator is ExtendedIndicator ext ? ext.Container.Region : _region;

        public DrawingObjectsListInfo DrawingObjectsListInfo { get; } = new DrawingObjectsListInfo();

        // Region.Left + bar * Region.Width / max(1, CurrentBar), integer maths.
        public int GetXByBar(int bar)
        {
            System.Drawing.Rectangle r = Region;
            return (int)(r.Left + (long)bar * r.Width / Math.Max(1, _indicator.CurrentBar));
        }

        // Region.Bottom - (price - min) / (max - min) * Region.Height over the lowest Low and highest High of all
        // candles; the middle of the region when there are no candles or max == min. isStartOfBar is ignored.
        public int GetYByPrice(decimal price, bool isStartOfBar = true)
        {
            System.Drawing.Rectangle r = Region;
            IReadOnlyList<Candle> candles = _indicator.Candles;
            if (candles.Count == 0)
                return r.Top + r.Height / 2;

            decimal min = decimal.MaxValue;
            decimal max = decimal.MinValue;
            foreach (Candle c in candles)
            {
                if (c.Low < min)
                    min = c.Low;
                if (c.High > max)
                    max = c.High;
            }
            if (max == min)
                return r.Top + r.Height / 2;

            return (int)(r.Bottom - (price - min) / (max - min) * r.Height);
        }
    }

    public class DrawingObjectsListInfo
    {
        // The host adds the channels the user drew.
        public List<HorizontalChannel> HorizontalChannels { get; } = new List<HorizontalChannel>();
    }
}
