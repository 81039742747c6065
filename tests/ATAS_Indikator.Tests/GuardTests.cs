/*
 * Tests the guards, which block signals on bars that fall under a rule. They cover a time window
 * that may wrap past midnight, US and Euro session opens, an ATR jump, a close at the previous
 * session's POC, highlighted price zones and a price/delta divergence. Most tests feed 5-minute
 * bars that all carry a long delta signal, then compare the bars the indicator reports as blocked,
 * along with the guard's name, against the expected indexes. Further tests cover the master
 * switch, the guard panel's drawing, the session VWAP series and the value-area helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ATAS.Indicators;
using ATAS_Indikator.Guards;
using ATAS_Indikator.UI;
using OFT.Rendering.Context;
using Xunit;
using static ATAS_Indikator.Tests.TestData;

namespace ATAS_Indikator.Tests
{
    public class GuardTests
    {
        /// <summary>
        /// Each Flat bar built by Candles has delta 150 − 20 = 130, above the threshold of 100, so
        /// without a guard every bar from 1 on keeps a signal; the master-switch test counts 19 of
        /// 20.
        /// </summary>
        private static readonly string[] DeltaEveryBar = NoFilter.Concat(new[] { "Signalparameter.Delta.Threshold=100", "OderDelta=true", "GuardsAktivieren=true" }).ToArray();

        /// <summary>Bars from 09:00 every 5 minutes, each with a long delta signal.</summary>
        private static IEnumerable<Candle> Candles(int count = 20, Func<int, decimal> close = null)
            => Enumerable.Range(0, count).Select(i => Flat(i, close?.Invoke(i) ?? 100, 20, 150));

        private static SignalEngineIndicator Guarded(IEnumerable<Candle> candles, params string[] settings)
            => Run(candles, DeltaEveryBar.Concat(settings).ToArray());

        /// <summary>
        /// For every blocked bar it checks three things: the bar is credited to the given guard, no
        /// signal is kept on it, and its Delta_Long value is 0. It returns the blocked indexes in
        /// ascending order.
        /// </summary>
        private static int[] Blocked(SignalEngineIndicator ind, string guard)
        {
            Assert.All(ind.BlockedBars.Values, v => Assert.Equal(guard, v));
            foreach (var bar in ind.BlockedBars.Keys)
            {
                Assert.DoesNotContain(ind.Signals, s => s.BarIndex == bar);
                Assert.Equal(0m, Series(ind, "Delta_Long", bar));
            }
            return ind.BlockedBars.Keys.OrderBy(b => b).ToArray();
        }

        [Fact]
        public void Time_guard_blocks_its_window_and_the_bars_keep_no_signal()
        {
            var ind = Guarded(Candles(), "GuardTime=true", "GuardTimeWindows=10:00-11:00");
            // Bar 12 opens at 10:00, so the window's start is included; bars 12 to 19 (10:00 to
            // 10:35) are blocked, and the run ends before 11:00.
            Assert.Equal(Enumerable.Range(12, 8), Blocked(ind, "Time"));
            Assert.Contains(ind.Signals, s => s.BarIndex == 11);
            Assert.Equal(97m, Series(ind, "Delta_Long", 11));
        }

        [Fact]
        public void A_time_window_may_wrap_past_midnight()
        {
            var night = new DateTime(2026, 12, 7, 21, 0, 0);
            var candles = Enumerable.Range(0, 8).Select(i => Bar(night.AddHours(i), 100, 101, 99, 100, (100, 20, 150)));
            var ind = Guarded(candles, "Zeitsperre.Aktivieren=true", "GuardTimeWindows=22:00-2:00");
            // The bars are hourly from 21:00, and bars 1 to 5 run from 22:00 to 02:00, so the bar
            // at the end time is blocked too. The Zeitsperre.Aktivieren setting turns the time
            // guard on here in place of GuardTime, and a one-digit hour parses.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Blocked(ind, "Time"));
        }

        [Fact]
        public void Session_guard_blocks_around_the_us_open()
        {
            var ind = Guarded(Candles(), "--symbol=ES", "GuardTime=true", "GuardSessionUs=true", "GuardSessionUsOffset=10");
            // Bars 4 to 8 open from 09:20 to 09:40, which is 09:30 ± 10 minutes with both ends
            // included.
            Assert.Equal(new[] { 4, 5, 6, 7, 8 }, Blocked(ind, "SessionGuard"));
            // FESX holds "ES" but is a Euro future: only the Euro windows (08:00 ± 70) count.
            ind = Guarded(Candles(), "--symbol=FESX", "GuardTime=true", "GuardSessionUs=true", "GuardSessionEuro=true", "GuardSessionEuroOffset=70");
            // The Euro window is 08:00 ± 70, which is 06:50 to 09:10, so bars 0 to 2 are blocked.
            // The US window would add bars 4 to 8, but it does not apply even though it is
            // switched on.
            Assert.Equal(new[] { 0, 1, 2 }, Blocked(ind, "SessionGuard"));
        }

        [Fact]
        public void Atr_guard_blocks_after_a_jump_for_its_duration()
        {
            var candles = Candles().Select((c, i) => i == 10 ? Bar(i, 100, 105, 95, 100, (100, 20, 150)) : c);
            var ind = Guarded(candles, "GuardAtr=true", "AtrZeitsperreStufe1Sekunden=600");
            // Bar 10's range is 10 against 2 on the other bars. With 600 s the block holds from
            // 09:50 until 10:00, bar 12, so its end is included.
            Assert.Equal(new[] { 10, 11, 12 }, Blocked(ind, "ATR"));

            // A forming bar opens with no range and then widens: its ATR is read anew each update.
            var highs = new List<decimal>(); var lows = new List<decimal>(); var closes = new List<decimal>(); var times = new List<DateTime>();
            // The guard is handed the lists themselves, and the loop appends to them before each
            // Update, so the guard reads whatever the lists hold when Update runs.
            var guard = new AtrGuard(new ParameterDefinitions { GuardAtr = true }, highs, lows, closes, times);
            for (int i = 0; i <= 20; i++)
            {
                highs.Add(i < 20 ? 101 : 100); lows.Add(i < 20 ? 99 : 100); closes.Add(100); times.Add(Start.AddMinutes(5 * i));
                guard.Update(i);
            }
            Assert.False(guard.IsActive(20));
            (highs[20], lows[20]) = (105, 95);
            guard.Update(20);
            Assert.True(guard.IsActive(20));
        }

        [Fact]
        public void Volume_guard_blocks_a_close_at_the_previous_sessions_poc()
        {
            var day2 = Start.AddDays(1);
            var candles = new List<Candle>
            {
                Bar(0, 100, 103, 100, 102, (100, 10, 10), (101, 10, 10), (102, 300, 300), (103, 10, 10)),
                Bar(1, 102, 103, 101, 102, (101, 10, 10), (102, 20, 20)),
            };
            // Day 1's heaviest level is 102 (600 in bar 0, 40 in bar 1), so the previous session's
            // POC is 102. Of the day-2 bars 2 to 5 only bar 4 closes there, and it is the only bar
            // blocked.
            candles.AddRange(new[] { 110m, 110m, 102m, 110m }.Select((close, i) => Bar(day2.AddMinutes(5 * i), close, close + 1, close - 1, close, (close, 20, 150))));
            var ind = Guarded(candles, "GuardVolume=true", "VolumePocSperreAktiviert=true");
            Assert.Equal(new[] { 4 }, Blocked(ind, "Volume"));
        }

        [Fact]
        public void Vwap_anzeigen_shows_the_previous_sessions_vwap_once_switched_on()
        {
            var candles = new[] { Bar(0, 100, 105, 100, 105, (100, 20, 20), (105, 5, 5)), Bar(Start.AddDays(1), 105, 106, 104, 105, (105, 10, 10)) };
            var ind = Run(candles);
            Assert.Equal(0m, Series(ind, "VWAP", 1));
            Host.Program.Apply(ind, "VwapAnzeigen=true");
            // Bar 0 weighs 100 by 40 and 105 by 10, so (4000 + 1050) / 50 = 101 appears on the
            // next day's bar 1; bar 0 has no previous session and stays 0. Applying the setting
            // alone fills the series, with no candles added again.
            Assert.Equal(new[] { 0m, 101m }, new[] { Series(ind, "VWAP", 0), Series(ind, "VWAP", 1) });
        }

        [Fact]
        public void Session_levels_hold_70_percent_around_the_poc()
        {
            var profile = new SortedDictionary<decimal, decimal> { [100] = 10, [101] = 30, [102] = 50, [103] = 5, [104] = 5 };
            // The total is 100 and 70% is 70. Starting from the POC 102 (50), the larger neighbour
            // 101 (30) is added ahead of 103 (5), giving 80, so the area is 101 to 102. The
            // volume-weighted mean is 10165 / 100 = 101.65.
            Assert.Equal((102m, 102m, 101m, 101.65m), SignalEngineIndicator.SessionLevels(profile));
            // An empty profile yields the default tuple, with every value 0.
            Assert.Equal(default, SignalEngineIndicator.SessionLevels(new SortedDictionary<decimal, decimal>()));
        }

        /// <summary>
        /// Closes of 105 on bars 5 to 8 put those bars inside the 104–106 zone; every other bar
        /// closes at 100.
        /// </summary>
        private static readonly Func<int, decimal> IntoZone = i => i >= 5 && i < 9 ? 105 : 100;

        [Fact]
        public void Highlight_guard_blocks_inside_a_drawn_zone_of_its_colour()
        {
            var ind = Guarded(Candles(12, IntoZone), "GuardHighlightY=true", "--zone=104:106:#FFFF0000", "--zone=99:101:#FF00FF00");
            // The bars at 100 lie inside the other zone but are not blocked, so only the zone
            // drawn in the guard's colour counts.
            Assert.Equal(new[] { 5, 6, 7, 8 }, Blocked(ind, "HighlightY"));
            ind = Guarded(Candles(12, IntoZone), "HighlightYSperre.Aktivieren=true", "HighlightYInvert=true", "--zone=104:106:#FFFF0000");
            // With the block inverted, the bars outside the zone are blocked. Bar 0 is missing
            // because it carries no signal in these runs.
            Assert.Equal(new[] { 1, 2, 3, 4, 9, 10, 11 }, Blocked(ind, "HighlightY"));
        }

        [Fact]
        public void Divergence_guard_blocks_while_price_and_delta_part()
        {
            // Price rises one point per bar while delta (200 − 50 − 10·i) falls from 150 to 0, so
            // the two drift apart.
            var candles = Enumerable.Range(0, 16).Select(i => Flat(i, 100 + i, 50 + 10 * i, 200));
            var ind = Guarded(candles, "DivergenceEnable=true", "DivergenceSensitivity=High");
            Assert.Equal(new[] { 12, 13, 14, 15 }, Blocked(ind, "Δ-Divergenz-Guard"));
        }

        [Fact]
        public void The_master_switch_turns_every_guard_off()
        {
            var ind = Guarded(Candles(), "GuardsAktivieren=false", "GuardTime=true", "GuardTimeWindows=10:00-11:00", "GuardAtr=true");
            // With the master switch off, not even the switched-on time and ATR guards record a
            // blocked bar.
            Assert.Empty(ind.BlockedBars);
            Assert.Equal(19, ind.Signals.Count);
        }

        [Fact]
        public void The_guard_panel_shows_each_guard_blocked_or_free()
        {
            var ind = Guarded(Candles(), "GuardTime=true", "GuardTimeWindows=10:00-11:00", "GuardAtr=true");
            var ctx = new RenderContext();
            ind.Render(ctx);
            // The match takes in the font and colour, so the test fixes the exact colour each
            // guard name is drawn in.
            Assert.Contains("DrawString(\"Time\", Arial 8, #FFFF0000", string.Join("\n", ctx.Calls));
            Assert.Contains("DrawString(\"ATR\", Arial 8, #FF00D900", string.Join("\n", ctx.Calls));
        }
    }
}
