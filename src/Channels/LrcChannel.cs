using System;
using System.Collections.Generic;

namespace ATAS_Indikator.Channels
{
    /// <summary>
    /// Linear regression channel: the least-squares line through the last window prices ending at
    /// a bar. The prices are read by reference, so values appended later are picked up.
    /// </summary>
    public class LrcChannel
    {
        private readonly IReadOnlyList<decimal> _prices;

        public LrcChannel(IReadOnlyList<decimal> prices, int window)
        {
            _prices = prices ?? throw new ArgumentNullException(nameof(prices));
            Window = Math.Max(2, window);
        }

        public int Window { get; }

        /// <summary>Value of the regression line at the bar itself, the window's last point.</summary>
        public decimal GetValueAt(int bar) { var f = Fit(bar); return f.Intercept + f.Slope * (Window - 1); }

        /// <summary>Price change of the line per bar.</summary>
        public decimal GetSlopeAt(int bar) => Fit(bar).Slope;

        /// <summary>Standard deviation of the window's prices around the line.</summary>
        public decimal GetStandardDeviationAt(int bar)
        {
            var f = Fit(bar);
            decimal sum = 0m;
            for (int i = 0; i < Window; i++)
            {
                var r = _prices[f.Start + i] - (f.Intercept + f.Slope * i);
                sum += r * r;
            }
            return (decimal)Math.Sqrt((double)(sum / Window));
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException before the first full window and past the data.
        /// </summary>
        private (int Start, decimal Intercept, decimal Slope) Fit(int bar)
        {
            if (bar < Window - 1 || bar >= _prices.Count)
                throw new ArgumentOutOfRangeException(nameof(bar), bar, "Kein vollständiges Fenster für diesen Bar.");
            int start = bar - Window + 1;
            decimal n = Window, sumX = 0m, sumY = 0m, sumXY = 0m, sumXX = 0m;
            for (int i = 0; i < Window; i++)
            {
                var y = _prices[start + i];
                sumX += i; sumY += y; sumXY += i * y; sumXX += i * i;
            }
            decimal slope = (n * sumXY - sumX * sumY) / (n * sumXX - sumX * sumX);
            return (start, (sumY - slope * sumX) / n, slope);
        }
    }
}
