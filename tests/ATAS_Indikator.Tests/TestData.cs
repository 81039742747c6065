using System;
using System.Collections.Generic;
using System.Linq;
using ATAS.Indicators;
using ATAS_Indikator;
using Xunit;

// The cross-market bus and NEWS_FEED_URL are process-wide, so tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ATAS_Indikator.Tests
{
    /// <summary>Builds candles and drives the indicator as the example host does.</summary>
    internal static class TestData
    {
        public static readonly DateTime Start = new DateTime(2026, 12, 7, 9, 0, 0);

        /// <summary>Channel 1's zone and trend filters off, so only the signal rules decide.</summary>
        public static readonly string[] NoFilter = { "Kanal1.Deaktivieren=true", "Kanal1.AllowCounterTrendSignals=true" };

        /// <summary>A candle of 5 minutes with the given price levels (price, bid, ask).</summary>
        public static Candle Bar(int i, decimal open, decimal high, decimal low, decimal close, params (decimal Price, decimal Bid, decimal Ask)[] levels)
            => Bar(Start.AddMinutes(5 * i), open, high, low, close, levels);

        public static Candle Bar(DateTime time, decimal open, decimal high, decimal low, decimal close, params (decimal Price, decimal Bid, decimal Ask)[] levels)
        {
            var c = new Candle { Time = time, Open = open, High = high, Low = low, Close = close };
            foreach (var (price, bid, ask) in levels)
            {
                c.Levels.Add(new PriceLevel { Price = price, Bid = bid, Ask = ask });
                c.Volume += bid + ask;
                c.Delta += ask - bid;
            }
            return c;
        }

        /// <summary>A quiet candle around a price with one level and the given bid and ask volume.</summary>
        public static Candle Flat(int i, decimal price, decimal bid = 50, decimal ask = 50)
            => Bar(i, price, price + 1, price - 1, price, (price, bid, ask));

        public static SignalEngineIndicator Run(IEnumerable<Candle> candles, params string[] settings)
        {
            var indicator = new SignalEngineIndicator();
            foreach (var s in settings) Host.Program.Apply(indicator, s);
            foreach (var c in candles) indicator.AddCandle(c);
            return indicator;
        }

        public static List<string> Kept(SignalEngineIndicator ind)
            => ind.Signals.Select(s => $"{s.BarIndex} {s.Type} {(s.Direction > 0 ? "Long" : "Short")}").ToList();

        public static decimal Series(SignalEngineIndicator ind, string name, int bar)
            => ind.DataSeries.OfType<ValueDataSeries>().Single(s => s.Name == name)[bar];
    }
}
