/*
 * Runs the whole indicator on hand-built five-level candles with only absorption switched on. Each
 * test compares the kept signals, one "bar name side" string each, while it varies the superiority
 * percent, the candle zone (third or half) and whether the threshold is fixed or adaptive.
 */
using System.Collections.Generic;
using System.Linq;
using ATAS.Indicators;
using Xunit;
using static ATAS_Indikator.Tests.TestData;

namespace ATAS_Indikator.Tests
{
    public class AbsorptionTests
    {
        /// <summary>Candle 100–104, one level per point, bid and ask per level from the top down.</summary>
        private static Candle Levels(int i, params (decimal Bid, decimal Ask)[] fromTop)
            => Bar(i, 102, 104, 100, 102, fromTop.Select((v, k) => (104m - k, v.Bid, v.Ask)).ToArray());

        /// <summary>
        /// Equal bid and ask, so a row like this tips neither side.
        /// </summary>
        private static readonly (decimal, decimal) Even = (50, 50);

        /// <summary>Selling at the bid in the lower third met by buying, the ask outweighing the bid in the upper half.</summary>
        private static Candle AtLow(int i) => Levels(i, Even, Even, (0, 300), (200, 100), (300, 100));
        /// <summary>The mirror: buying in the upper third, the bid outweighing in the lower half.</summary>
        private static Candle AtHigh(int i) => Levels(i, (100, 300), (100, 200), (300, 0), Even, Even);
        private static Candle Neutral(int i) => Levels(i, Even, Even, Even, Even, Even);

        private static List<string> Absorption(IEnumerable<Candle> candles, params string[] settings)
            => Kept(Run(candles, NoFilter.Append("OderAbsorption=true").Concat(settings).ToArray()));

        /// <summary>
        /// Only bars 1 and 3 lean to one side; the neutral bars around them show that nothing fires
        /// without a lean.
        /// </summary>
        private static readonly Candle[] Mixed = { Neutral(0), AtLow(1), Neutral(2), AtHigh(3), Neutral(4) };

        [Fact]
        public void Absorption_at_the_low_is_long_and_at_the_high_short()
        {
            // With thirds, bar 1's lower third (100 and 101) holds bid 500 against ask 200. That
            // is a lead of 300 in 700, about 43%, which fits passing at 40 here and failing at 45
            // in the next test; bar 3 mirrors it in its upper third.
            Assert.Equal(new[] { "1 Absorption Long", "3 Absorption Short" },
                Absorption(Mixed, "Signalparameter.Absorption.UberlegenheitPercent=40", "Signalparameter.Absorption.KerzenZone=Drittel"));
        }

        [Fact]
        public void The_superiority_must_reach_the_percent()
        {
            Assert.Empty(Absorption(Mixed, "Signalparameter.Absorption.UberlegenheitPercent=45", "Signalparameter.Absorption.KerzenZone=Drittel"));
        }

        [Fact]
        public void The_zone_selects_the_outer_half_or_third()
        {
            // With halves the verdicts flip. Bar 1's upper half (102 to 104) holds ask 400 against
            // bid 100, a 60% lead, while its lower half is level at 500 to 500.
            Assert.Equal(new[] { "1 Absorption Short", "3 Absorption Long" },
                Absorption(Mixed, "Signalparameter.Absorption.UberlegenheitPercent=50", "Signalparameter.Absorption.KerzenZone=Haelfte"));
        }

        [Fact]
        public void The_adaptive_threshold_follows_the_average_of_the_last_bars()
        {
            // Mild bars lean only 110 to 90 toward the bid in their lower third.
            Candle Mild(int i) => Levels(i, Even, Even, Even, (55, 45), (55, 45));
            var candles = new[] { Mild(0), Mild(1), Mild(2), Mild(3), AtLow(4) };
            var settings = new[] { "Signalparameter.Absorption.UberlegenheitPercent=90", "Signalparameter.Absorption.KerzenZone=Drittel", "Signalparameter.Absorption.ManualLookbackPeriod=3" };
            // At a fixed 90%, bar 4's lead of about 43% is too small. The adaptive run takes its
            // threshold from the three mild bars before it, and then bar 4 passes.
            Assert.Empty(Absorption(candles, settings));
            Assert.Equal(new[] { "4 Absorption Long" }, Absorption(candles, settings.Append("Signalparameter.Absorption.AdaptiveAutomatic=true").ToArray()));
        }
    }
}
