/*
 * Tests pairing a sender and a receiver indicator that share the process-wide CrossMarketBus: a
 * delta signal on the sender opens a release, and the receiver keeps its own signals only while
 * that release is open. Each test feeds both indicators bar by bar, sender first, reads the bus
 * state or the kept signals, and renders the receiver to read its status panel. Both a
 * candle-count window and a seconds-based window are covered.
 */
using System.Collections.Generic;
using System.Linq;
using ATAS.Indicators;
using ATAS_Indikator.CrossMarket;
using OFT.Rendering.Context;
using Xunit;
using static ATAS_Indikator.Tests.TestData;

namespace ATAS_Indikator.Tests
{
    public class CrossMarketTests
    {
        /// <summary>
        /// With these settings a bar of bid 20 and ask 150 (delta 130) passes the threshold of 100,
        /// and a bar of 50 against 50 (delta 0) does not.
        /// </summary>
        private static readonly string[] Delta = NoFilter.Concat(new[] { "Signalparameter.Delta.Threshold=100", "OderDelta=true" }).ToArray();

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with the shared release
        /// closed and none inherits another test's state.
        /// </summary>
        public CrossMarketTests() => CrossMarketBus.SetOpen(false);

        /// <summary>The sender's delta fires on the given bars; the receiver's on every bar.</summary>
        private static (SignalEngineIndicator Sender, SignalEngineIndicator Receiver) RunPair(int bars, int[] senderSignals, string[] senderSettings, string[] receiverSettings)
        {
            // No candles are passed here, so the settings are applied first and the two indicators
            // can then be fed in lockstep below.
            var sender = Run(new Candle[0], Delta.Concat(senderSettings).Append("CrossMarketSenderAktivieren=true").ToArray());
            var receiver = Run(new Candle[0], Delta.Concat(receiverSettings).Append("CrossMarketEmpfaengerAktivieren=true").ToArray());
            for (int i = 0; i < bars; i++)
            {
                // The sender is fed before the receiver on each index, so a signal on bar i has
                // reached the bus by the time the receiver handles its own bar i.
                sender.AddCandle(senderSignals.Contains(i) ? Flat(i, 100, 20, 150) : Flat(i, 100));
                receiver.AddCandle(Flat(i, 200, 20, 150));
            }
            return (sender, receiver);
        }

        private static List<string> Panel(SignalEngineIndicator ind)
        {
            var ctx = new RenderContext();
            ind.Render(ctx);
            // Keeps only the status-panel lines, which start with the labels Modus, Freigabe,
            // Kerzen or Zeit, and takes the text between the first pair of quotes in each call.
            return ctx.Calls.Where(c => c.StartsWith("DrawString(\"Modus") || c.StartsWith("DrawString(\"Freigabe") || c.StartsWith("DrawString(\"Kerzen") || c.StartsWith("DrawString(\"Zeit"))
                            .Select(c => c.Split('"')[1]).ToList();
        }

        [Fact]
        public void The_receiver_keeps_its_signals_only_inside_its_own_candle_window()
        {
            var window = new[] { "CrossMarketKerzenFensterAktivieren=true", "CrossMarketAnzahlKerzen=3" };
            var (sender, receiver) = RunPair(12, new[] { 3, 10 }, new string[0], window);
            Assert.Equal(new[] { 3, 10 }, sender.Signals.Select(s => s.BarIndex));
            // A window of 3 keeps the signal bar and the two bars after it (3, 4, 5); the second
            // release on bar 10 is cut to 10 and 11 because the run ends at bar 11.
            Assert.Equal(new[] { 3, 4, 5, 10, 11 }, receiver.Signals.Select(s => s.BarIndex));
            Assert.Equal(new[] { "Modus : Sender", "Freigabe : AN" }, Panel(sender));
            Assert.Equal(new[] { "Modus : Empfänger", "Freigabe : AN", "Kerzen : 1/3" }, Panel(receiver));
        }

        [Fact]
        public void The_candle_window_counts_down_on_each_receiver_bar_whatever_the_senders_timeframe()
        {
            var sender = Run(new Candle[0], Delta.Append("CrossMarketSenderAktivieren=true").ToArray());
            var receiver = Run(new Candle[0], Delta.Concat(new[] { "CrossMarketEmpfaengerAktivieren=true", "CrossMarketKerzenFensterAktivieren=true", "CrossMarketAnzahlKerzen=3" }).ToArray());
            var seen = new List<(int, bool)>();
            for (int i = 0; i < 12; i++)
            {
                // The sender's candles are of 30 minutes, the receiver's of 5; the sender's second candle signals.
                if (i % 6 == 0) sender.AddCandle(i == 6 ? Bar(Start.AddMinutes(30), 100, 101, 99, 100, (100, 20, 150)) : Bar(Start.AddMinutes(5 * i), 100, 101, 99, 100, (100, 50, 50)));
                receiver.AddCandle(Flat(i, 200, 20, 150));
                // The bus is sampled right after each receiver bar, so the pairs show the
                // countdown exactly as the receiver left it.
                seen.Add((CrossMarketBus.RemainingBars, CrossMarketBus.GetOpen()));
            }
            // Receiver bars 6 to 10: the count starts at 3 on the signal bar and falls by one per
            // 5-minute receiver bar, and the release closes when it reaches 0, although the sender
            // added only one 30-minute candle.
            Assert.Equal(new[] { (3, true), (2, true), (1, true), (0, false), (0, false) }, seen.Skip(6).Take(5));
            Assert.Equal(new[] { 6, 7, 8 }, receiver.Signals.Select(s => s.BarIndex));
            Assert.Equal(new[] { "Modus : Empfänger", "Freigabe : AUS" }, Panel(receiver));
        }

        [Fact]
        public void The_time_window_closes_the_release_when_its_seconds_have_passed()
        {
            var window = new[] { "CrossMarketZeitfensterAktiv=true", "CrossMarketZeitfensterSek=600" };
            var (_, receiver) = RunPair(8, new[] { 2, 7 }, new string[0], window);
            // Bars are 5 minutes apart, so a release at bar 2 (09:10) covers bar 3 (09:15) but not
            // bar 4, which starts exactly 600 s later; the release at bar 7 renews the full
            // window.
            Assert.Equal(new[] { 2, 3, 7 }, receiver.Signals.Select(s => s.BarIndex));
            Assert.Equal(new[] { "Modus : Empfänger", "Freigabe : AN", "Zeit : 600s/600s" }, Panel(receiver));

            // Live, with a last bar opened 30 minutes ago: the seconds left run from now, 5 minutes after the signal.
            receiver = Run(new[] { Bar(System.DateTime.Now.AddMinutes(-30), 200, 201, 199, 200) }, window.Append("CrossMarketEmpfaengerAktivieren=true").ToArray());
            // Because the signal is stamped 5 minutes before the current clock, the expected 300 s
            // shows that the time left is counted from now and not from the last bar's open time.
            CrossMarketBus.NotifySignal(System.DateTime.UtcNow.AddMinutes(-5), 0);
            Assert.Equal("Zeit : 300s/600s", Panel(receiver)[2]);
        }
    }
}
