// Stand-in of the charting platform's SDK (not the real one): candle and price level; written from the plug-in's calls.
using System;
using System.Collections.Generic;

namespace ATAS.Indicators
{
    public class PriceLevel
    {
        public decimal Price { get; set; }

        // Volume sold at the bid.
        public decimal Bid { get; set; }

        // Volume bought at the ask.
        public decimal Ask { get; set; }

        public decimal Volume => Bid + Ask;
    }

    public class Candle
    {
        public DateTime Time { get; set; }

        public decimal Open { get; set; }

        public decimal High { get; set; }

        public decimal Low { get; set; }

        public decimal Close { get; set; }

        // Set by the host: sum of (Bid + Ask) over Levels.
        public decimal Volume { get; set; }

        // Set by the host: sum of (Ask - Bid) over Levels.
        public decimal Delta { get; set; }

        public List<PriceLevel> Levels { get; set; } = new List<PriceLevel>();
    }
}
