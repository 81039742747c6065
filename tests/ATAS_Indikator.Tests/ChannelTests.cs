/*
 * Checks the linear regression channels in three ways. Full indicator runs over a fixed series of
 * closes are compared with an independent least-squares fit in doubles, LrcChannel is tried on a
 * small exact line, and TradeFilter and ChannelManager are tried on built zigzags. The
 * ParameterDefinitions objects are changed in place between calls, and Rebuild is called after a
 * channel is switched on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ATAS_Indikator.Channels;
using ATAS_Indikator.Core;
using ATAS_Indikator.UI;
using Xunit;
using static ATAS_Indikator.Tests.TestData;

namespace ATAS_Indikator.Tests
{
    public class ChannelTests
    {
        /// <summary>
        /// Forty closes rising 0.5 per bar, with offsets of +1.25, -0.75 and 0 repeating every
        /// three bars, so the fit has a nonzero deviation.
        /// </summary>
        private static readonly decimal[] Closes = Enumerable.Range(0, 40)
            .Select(i => 100m + i * 0.5m + (i % 3 == 0 ? 1.25m : i % 3 == 1 ? -0.75m : 0m)).ToArray();

        /// <summary>
        /// At a tick of 0.25, the inner zone of -4 ticks lies 1 inside each band and the outer zone
        /// of 8 ticks lies 2 beyond it.
        /// </summary>
        private static SignalEngineIndicator RunCloses(params string[] settings)
            => Run(Closes.Select((c, i) => Flat(i, c)), new[] { "--tick=0.25", "Kanal1.StandardDeviationMultiplier=2", "Kanal1.InnerZone=-4", "Kanal1.OuterZone=8" }.Concat(settings).ToArray());

        /// <summary>Least squares through the last n closes, computed independently in doubles.</summary>
        private static (double Value, double Deviation) Fit(int n)
        {
            // The window's first close gets x = 0, so the newest bar is x = n - 1.
            var y = Closes.Skip(Closes.Length - n).Select(c => (double)c).ToArray();
            double mx = (n - 1) / 2.0, my = y.Average();
            double slope = y.Select((v, x) => (x - mx) * (v - my)).Sum() / Enumerable.Range(0, n).Sum(x => (x - mx) * (x - mx));
            double a = my - slope * mx;
            // Population deviation: the squared residuals are divided by n, not n - 1.
            double sd = Math.Sqrt(y.Select((v, x) => Math.Pow(v - (a + slope * x), 2)).Sum() / n);
            // The line's value at the newest bar, the value the indicator writes at bar 39.
            return (a + slope * (n - 1), sd);
        }

        [Fact]
        public void Lrc_series_at_the_last_bar_are_the_least_squares_line_and_its_bands()
        {
            var ind = RunCloses("Kanal1.Period=20");
            var (value, sd) = Fit(20);
            // Six decimal places, because this fit runs in doubles while the series holds
            // decimals.
            Assert.Equal(value, (double)Series(ind, "LRC.Center1", 39), 6);
            Assert.Equal(value + 2 * sd, (double)Series(ind, "LRC.Upper1", 39), 6);
            Assert.Equal(value - 2 * sd, (double)Series(ind, "LRC.Lower1", 39), 6);
            // Inner upper line: the upper band moved 4 ticks of 0.25 back toward the centre, hence
            // minus 1.
            Assert.Equal(value + 2 * sd - 1, (double)Series(ind, "UpperInner", 39), 6);
            // Outer lower line: 8 ticks of 0.25 past the lower band, hence minus 2.
            Assert.Equal(value - 2 * sd - 2, (double)Series(ind, "LowerOuter", 39), 6);
        }

        [Fact]
        public void A_changed_period_recalculates_the_lines()
        {
            var ind = RunCloses("Kanal1.Period=20");
            // Changing the period after the run must rewrite the series that are already filled.
            Host.Program.Apply(ind, "Kanal1.Period=10");
            Assert.Equal(Fit(10).Value, (double)Series(ind, "LRC.Center1", 39), 6);
            // Guards the check above: the two fits differ at three decimals, so that check cannot
            // pass by chance.
            Assert.NotEqual(Fit(20).Value, Fit(10).Value, 3);
        }

        [Fact]
        public void Inactive_channels_have_no_slot_and_draw_nothing()
        {
            var ind = RunCloses("Kanal1.Period=20", "Kanal2.Period=10");
            // Channel 2 has a period but is not switched on, so its centre stays 0.
            Assert.Equal(0m, Series(ind, "LRC.Center2", 39));
            ind = RunCloses("Kanal1.Period=20", "Kanal2.Aktivieren=true", "Kanal2.Period=10");
            Assert.Equal(Fit(10).Value, (double)Series(ind, "LRC.Center2", 39), 6);
        }

        [Fact]
        public void Regression_values_on_a_line_and_range_errors()
        {
            var prices = new List<decimal> { 1m, 3m, 5m, 7m, 9m };
            // Period 3 over an exact line with slope 2.
            var lrc = new LrcChannel(prices, 3);
            // Every window lies on the line, so the fitted value equals the price and the
            // deviation is 0.
            Assert.Equal(9m, lrc.GetValueAt(4));
            Assert.Equal(2m, lrc.GetSlopeAt(3));
            Assert.Equal(0m, lrc.GetStandardDeviationAt(2));
            // Index 1 has only two prices, fewer than the period, so it throws; index 5 lies past
            // the five prices and -1 lies before them.
            Assert.Throws<ArgumentOutOfRangeException>(() => lrc.GetValueAt(1));
            Assert.Throws<ArgumentOutOfRangeException>(() => lrc.GetSlopeAt(5));
            Assert.Throws<ArgumentOutOfRangeException>(() => lrc.GetStandardDeviationAt(-1));
            // The channel is expected to see a price added later to the same list.
            prices.Add(11m);
            Assert.Equal(11m, lrc.GetValueAt(5));
        }

        /// <summary>Channel over a rising or falling zigzag: deviation 1, slope ±1 per bar.</summary>
        private static (TradingChannel Channel, ParameterDefinitions P, ChannelManager Manager) Channel(decimal step)
        {
            // Even bars sit 1 above the trend and odd bars 1 below it.
            var prices = Enumerable.Range(0, 10).Select(i => 100m + step * i + (i % 2 == 0 ? 1m : -1m)).ToList();
            var p = new ParameterDefinitions();
            p.Kanal1.Period = 10;
            p.Kanal1.StandardDeviationMultiplier = 1;
            p.Kanal1.OuterZone = 4;
            var manager = new ChannelManager(p, prices, 1m);
            return (manager.Get(0), p, manager);
        }

        [Fact]
        public void Trade_filter_needs_the_candle_in_the_outer_zone_of_its_side()
        {
            var (ch, p, _) = Channel(1m);
            decimal lower = ch.GetInnerLower(9), outer = ch.GetOuterLower(9);
            // The first candle's prices reach from lower - 1 to lower + 0.5, across the inner
            // lower line, and pass. The next candle lies wholly above that line and the third
            // wholly below the outer lower line, and both fail.
            Assert.True(TradeFilter.CanPrintSignalInTradingChannel(ch, p.Kanal1, TradeSide.Long, 9, lower + 0.5m, lower - 1m, lower));
            Assert.False(TradeFilter.CanPrintSignalInTradingChannel(ch, p.Kanal1, TradeSide.Long, 9, lower + 3m, lower + 0.5m, lower + 1));
            Assert.False(TradeFilter.CanPrintSignalInTradingChannel(ch, p.Kanal1, TradeSide.Long, 9, outer - 0.5m, outer - 2m, outer - 1));
            p.Kanal1.Deaktivieren = true;
            // Deaktivieren turns off the channel check, so the candle rejected above now passes.
            Assert.True(TradeFilter.CanPrintSignalInTradingChannel(ch, p.Kanal1, TradeSide.Long, 9, lower + 3m, lower + 0.5m, lower + 1));
        }

        [Fact]
        public void Trade_filter_blocks_against_the_slope_unless_counter_trend_is_allowed()
        {
            var (ch, p, manager) = Channel(1m);
            decimal upper = ch.GetInnerUpper(9);
            // The channel rises, so a short at its upper edge goes against the slope and is
            // blocked, and the channels agree only on long.
            Assert.False(TradeFilter.CanPrintSignalInTradingChannel(ch, p.Kanal1, TradeSide.Short, 9, upper + 1m, upper - 0.5m, upper));
            Assert.False(TradeFilter.ChannelsAgree(manager, p, TradeSide.Short, 9));
            Assert.True(TradeFilter.ChannelsAgree(manager, p, TradeSide.Long, 9));
            p.Kanal1.AllowCounterTrendSignals = true;
            // Once counter-trend signals are allowed, the same short passes both checks.
            Assert.True(TradeFilter.CanPrintSignalInTradingChannel(ch, p.Kanal1, TradeSide.Short, 9, upper + 1m, upper - 0.5m, upper));
            Assert.True(TradeFilter.ChannelsAgree(manager, p, TradeSide.Short, 9));
        }

        [Fact]
        public void A_flat_channel_blocks_only_when_trading_in_trend()
        {
            var (ch, p, manager) = Channel(0m);
            // With no step, the zigzag's fitted slope is near zero (-5 / 82.5, about -0.06 per
            // bar), so long passes until OnlyTradeInTrend demands a trend.
            p.Kanal1.SlopeTolerancePercent = 50;
            decimal lower = ch.GetInnerLower(9);
            Assert.True(TradeFilter.CanPrintSignalInTradingChannel(ch, p.Kanal1, TradeSide.Long, 9, lower + 0.5m, lower - 1m, lower));
            p.Kanal1.OnlyTradeInTrend = true;
            Assert.False(TradeFilter.CanPrintSignalInTradingChannel(ch, p.Kanal1, TradeSide.Long, 9, lower + 0.5m, lower - 1m, lower));
            Assert.False(TradeFilter.ChannelsAgree(manager, p, TradeSide.Long, 9));
        }

        [Fact]
        public void All_active_channels_must_agree()
        {
            // Twenty bars rise by 1 each from 100, then ten bars fall by 3 each from 120, down to
            // 93 at bar 29.
            var prices = Enumerable.Range(0, 30).Select(i => i < 20 ? 100m + i : 120m - 3 * (i - 20)).ToList();
            var p = new ParameterDefinitions();
            p.Kanal1.Period = 30;
            var manager = new ChannelManager(p, prices, 1m);
            // While channel 1 alone is active, its 30-bar fit over the whole history lets long
            // agree.
            Assert.True(TradeFilter.ChannelsAgree(manager, p, TradeSide.Long, 29));
            p.Kanal2.Aktivieren = true;
            p.Kanal2.Period = 5;
            // Rebuild is called after channel 2 is switched on, so the manager builds its 5-bar
            // channel.
            manager.Rebuild(1m);
            // The 5-bar channel spans only the fall, so the two channels disagree on long.
            Assert.False(TradeFilter.ChannelsAgree(manager, p, TradeSide.Long, 29));
            // At bar 3 neither window is full yet, and agreement is refused there too.
            Assert.False(TradeFilter.ChannelsAgree(manager, p, TradeSide.Long, 3));
        }
    }
}
