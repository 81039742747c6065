/*
 * Checks how signal sources combine. Und sources must all fire on one bar in one direction to give
 * a single AND signal, while Oder sources each print their own signal once a bar has enough of
 * them. Further tests cover the source legend, the delta-in-trade-direction options and the rules
 * of DeltaDirectionValidator called directly. Most runs use the thirteen candles from Candles,
 * with a delta threshold of 100, a volume lookback of 3 and a volume factor of 2.
 */
using System.Collections.Generic;
using System.Linq;
using ATAS.Indicators;
using ATAS_Indikator.Core;
using ATAS_Indikator.Signals;
using ATAS_Indikator.UI;
using Xunit;
using static ATAS_Indikator.Tests.TestData;

namespace ATAS_Indikator.Tests
{
    public class CombinationTests
    {
        private static readonly string[] Sources =
            NoFilter.Concat(new[] { "Signalparameter.Delta.Threshold=100", "Signalparameter.Volumen.LookbackPeriod=3", "Signalparameter.Volumen.VolumeFactor=2" }).ToArray();

        /// <summary>
        /// Bar 5: Delta and Volume long. Bar 7: only Delta long. Bar 9: only Volume (zero delta,
        /// short). Bar 11: Outside-POC long with Delta short. Others fire nothing.
        /// </summary>
        private static IEnumerable<Candle> Candles()
        {
            for (int i = 0; i < 13; i++)
                yield return i switch
                {
                    5 => Flat(i, 100, 50, 200),
                    7 => Flat(i, 100, 20, 120),
                    9 => Flat(i, 100, 150, 150),
                    11 => Bar(i, 105, 105, 95, 104, (100, 150, 40)),
                    _ => Flat(i, 100)
                };
        }

        [Fact]
        public void Und_gives_one_and_signal_only_where_all_und_sources_fire()
        {
            var ind = Run(Candles(), Sources.Concat(new[] { "UndDelta=true", "UndVolumen=true" }).ToArray());
            // Only bar 5 fires both Delta and Volume; bars 7 and 9 each fire just one, so they
            // give no AND.
            Assert.Equal(new[] { "5 AND Long" }, Kept(ind));
            Assert.Equal(99m - 2m, Series(ind, "AND_Long", 5));
            // The Und sources draw no arrows of their own.
            Assert.Equal(0m, Series(ind, "Delta_Long", 5));
        }

        [Fact]
        public void Und_needs_one_direction()
        {
            var ind = Run(Candles(), Sources.Concat(new[] { "Und.Delta=true", "Und.OutsidePoc=true" }).ToArray());
            // Bar 11's Delta is short and its Outside-POC is long, so the two never join into one
            // AND.
            Assert.DoesNotContain(Kept(ind), s => s.StartsWith("11 "));
        }

        [Fact]
        public void Oder_keeps_single_signals_where_enough_fire_in_one_direction()
        {
            var oder = Sources.Concat(new[] { "OderDelta=true", "OderVolumen=true", "OderOutsidePoc=true" }).ToArray();
            // With at least 2 signals per candle only bar 5 qualifies, and its two arrows stack
            // one unit apart, at 97 and 96.
            var ind = Run(Candles(), oder.Append("OderMindestsignaleProKerze=2").ToArray());
            Assert.Equal(new[] { "5 Delta Long", "5 Volume Long" }, Kept(ind).OrderBy(s => s));
            Assert.Equal(new[] { 97m, 96m }, new[] { Series(ind, "Delta_Long", 5), Series(ind, "Volume_Long", 5) });

            ind = Run(Candles(), oder.Append("Oder.MindestsignaleProKerze=1").ToArray());
            // At 1 per candle every source prints, and bar 11's short and long signals are counted
            // apart.
            Assert.Equal(new[] { "11 Delta Short", "11 OutsidePOC Long", "5 Delta Long", "5 Volume Long", "7 Delta Long", "9 Volume Short" }, Kept(ind).OrderBy(s => s));
        }

        [Fact]
        public void The_legend_shows_one_dot_per_source_in_its_arrows_colour()
        {
            var ind = Run(Candles(), NoFilter.Concat(new[] { "OderVolumen=true", "OderDeltaTurnaroundSignal=true" }).ToArray());
            var ctx = new OFT.Rendering.Context.RenderContext();
            ind.Render(ctx);
            // One dot each for Volume and DeltaTurnaround, in that order, each in its arrow's
            // colour.
            Assert.Equal(new[] { "FillEllipse(#F00000FF", "FillEllipse(#FFD45100" }, ctx.Calls.Where(c => c.StartsWith("FillEllipse")).Select(c => c.Split(',')[0]));
        }

        [Fact]
        public void Delta_in_trade_direction_drops_a_volume_signal_against_the_delta()
        {
            var settings = Sources.Concat(new[] { "OderVolumen=true", "DeltaHandelsrichtungVolumen=true" }).ToArray();
            // Bar 9's short volume signal comes with a delta of zero and is dropped; bar 5's long
            // one, with a delta of +150, stays.
            Assert.Equal(new[] { "5 Volume Long" }, Kept(Run(Candles(), settings)));
        }

        [Fact]
        public void Imbalance_takes_its_direction_from_the_delta()
        {
            // Bars 8 and 10 carry deltas of -130 and +130 while the rest lean only 5, so only
            // those two are marked, each in its delta's direction.
            var candles = Enumerable.Range(0, 12).Select(i => i == 8 ? Flat(i, 100, 150, 20) : i == 10 ? Flat(i, 100, 20, 150) : Flat(i, 100, 50, 55));
            Assert.Equal(new[] { "8 Imbalance Short", "10 Imbalance Long" }, Kept(Run(candles, NoFilter.Concat(new[] { "OderImbalance=true", "Signalparameter.Imbalance.AdaptiveAutomatic=true" }).ToArray())));
        }

        [Fact]
        public void Exhaustion_in_manual_mode_marks_no_bar_without_its_pattern()
        {
            // Fifty-two identical flat bars give the pattern nothing to find.
            var candles = Enumerable.Range(0, 52).Select(i => Flat(i, 100));
            Assert.Empty(Kept(Run(candles, NoFilter.Concat(new[] { "OderExhaustion=true", "Signalparameter.Exhaustion.AdaptiveAutomatic=false" }).ToArray())));
        }

        [Fact]
        public void Delta_direction_rules()
        {
            var p = new ParameterDefinitions();
            var deltas = new List<decimal> { 5m, -5m, 0m };
            // Without the Imbalance option, any direction passes.
            Assert.True(DeltaDirectionValidator.ValidateDeltaDirection("Imbalance", TradeSide.Short, 0, deltas, p));
            p.DeltaHandelsrichtungImbalance = true;
            // With the option on, bar 0's delta of +5 allows long and blocks short, bar 1's -5
            // allows short, and bar 2's zero allows no long.
            Assert.True(DeltaDirectionValidator.ValidateDeltaDirection("Imbalance", TradeSide.Long, 0, deltas, p));
            Assert.False(DeltaDirectionValidator.ValidateDeltaDirection("Imbalance", TradeSide.Short, 0, deltas, p));
            Assert.True(DeltaDirectionValidator.ValidateDeltaDirection("Imbalance", TradeSide.Short, 1, deltas, p));
            Assert.False(DeltaDirectionValidator.ValidateDeltaDirection("Imbalance", TradeSide.Long, 2, deltas, p));
            // Bar 3 lies past the three deltas, and the check passes.
            Assert.True(DeltaDirectionValidator.ValidateDeltaDirection("Imbalance", TradeSide.Long, 3, deltas, p));
            // The Imbalance option does not govern OutsidePoc, so a short on bar 0 passes.
            Assert.True(DeltaDirectionValidator.ValidateDeltaDirection("OutsidePoc", TradeSide.Short, 0, deltas, p));
        }
    }
}
