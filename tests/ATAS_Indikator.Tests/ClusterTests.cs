/*
 * Checks signal clusters, where enough signals gather within a lookback of candles, and supra
 * clusters, where enough clusters gather within a distance, through whole indicator runs. It also
 * checks the path reader behind the logo drawn at a supra cluster. Candles builds ten flat bars at
 * close 100, some with a delta above the threshold of 100 and some also with a volume spike;
 * Clusters keeps only the cluster lines of the result. Render output is read back from the calls
 * that RenderContext records.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ATAS.Indicators;
using ATAS_Indikator.Rendering;
using OFT.Rendering.Context;
using Xunit;
using static ATAS_Indikator.Tests.TestData;

namespace ATAS_Indikator.Tests
{
    public class ClusterTests
    {
        /// <summary>Delta long on the given bars (and Volume long too on the bars in volumeBars).</summary>
        private static IEnumerable<Candle> Candles(int[] deltaBars, params int[] volumeBars)
            => Enumerable.Range(0, 10).Select(i => volumeBars.Contains(i) ? Flat(i, 100, 50, 400)
                                                  : deltaBars.Contains(i) ? Flat(i, 100, 20, 150) : Flat(i, 100));

        private static List<string> Clusters(IEnumerable<Candle> candles, params string[] settings)
        {
            // The cluster lookback is not set here; each test passes its own.
            var all = NoFilter.Concat(new[] { "Signalparameter.Delta.Threshold=100", "Signalparameter.Volumen.LookbackPeriod=3",
                "OderDelta=true", "OderVolumen=true", "SignalClusterAktivieren=true", "SignalClusterMindestanzahl=2" });
            return Kept(Run(candles, all.Concat(settings).ToArray())).Where(s => s.Contains("CLUSTER")).ToList();
        }

        [Fact]
        public void A_cluster_stands_where_enough_signals_gather_and_its_marker_sits_beyond_the_arrows()
        {
            // Bars 2 and 4 fire Delta long. With a lookback of 3, bar 4's window covers bars 2 to
            // 4.
            var ind = Run(Candles(new[] { 2, 4 }), NoFilter.Concat(new[] { "Signalparameter.Delta.Threshold=100", "OderDelta=true",
                "SignalClusterAktivieren=true", "SignalClusterLookbackPeriode=3", "SignalClusterMindestanzahl=2", "SignalClusterGleicheTypenZaehlen=true" }).ToArray());
            Assert.Equal(new[] { "2 Delta Long", "4 Delta Long", "4 CLUSTER Long" }, Kept(ind));
            // The cluster marker sits one unit below the Delta arrow, at 96 under 97.
            Assert.Equal(97m, Series(ind, "Delta_Long", 4));
            Assert.Equal(96m, Series(ind, "Cluster_Long", 4));
            // Bar 2 has only one signal in its window, below the minimum of 2.
            Assert.Equal(0m, Series(ind, "Cluster_Long", 2));
        }

        [Fact]
        public void The_lookback_counts_the_last_n_candles_including_this_one()
        {
            // A lookback of 3 at bar 5 spans bars 3 to 5 and finds only bar 5's signal; a lookback
            // of 4 reaches bar 2 and finds two.
            Assert.Empty(Clusters(Candles(new[] { 2, 5 }), "SignalClusterLookbackPeriode=3", "SignalClusterGleicheTypenZaehlen=true"));
            Assert.Equal(new[] { "5 CLUSTER Long" }, Clusters(Candles(new[] { 2, 5 }), "SignalClusterLookbackPeriode=4", "SignalClusterGleicheTypenZaehlen=true"));
        }

        [Fact]
        public void Without_same_types_each_type_counts_once()
        {
            // Two Delta signals are one type, so without same types counted they make no cluster.
            Assert.Empty(Clusters(Candles(new[] { 2, 3 }), "SignalClusterLookbackPeriode=3"));
            // A volume bar fires Delta and Volume at once, two types on one bar, which is enough
            // even with a lookback of 1.
            Assert.Equal(new[] { "6 CLUSTER Long" }, Clusters(Candles(new int[0], 6), "SignalClusterLookbackPeriode=1"));
        }

        [Fact]
        public void Unique_lets_no_signal_count_in_two_clusters()
        {
            var same = new[] { "SignalClusterLookbackPeriode=3", "SignalClusterGleicheTypenZaehlen=true" };
            // Without Unique, each bar from 3 to 6 counts the signals in its last three bars. Bar
            // 6 fires nothing itself but still sees bars 4 and 5.
            Assert.Equal(new[] { "3 CLUSTER Long", "4 CLUSTER Long", "5 CLUSTER Long", "6 CLUSTER Long" }, Clusters(Candles(new[] { 2, 3, 4, 5 }), same));
            // With Unique, bar 3 uses bars 2 and 3, bar 4 is left with only its own signal, bar 5
            // uses bars 4 and 5, and bar 6 has no unused signal left.
            Assert.Equal(new[] { "3 CLUSTER Long", "5 CLUSTER Long" }, Clusters(Candles(new[] { 2, 3, 4, 5 }), same.Append("SignalClusterUnique=true").ToArray()));
        }

        /// <summary>
        /// Delta fires on bars 2, 3 and 4, so with a cluster lookback of 2 clusters stand at bars 3
        /// and 4. That gives two clusters for the supra lookback of 3.
        /// </summary>
        private static SignalEngineIndicator Supra(params string[] settings)
            => Run(Candles(new[] { 2, 3, 4 }), NoFilter.Concat(new[] { "Signalparameter.Delta.Threshold=100", "OderDelta=true",
                "SignalClusterAktivieren=true", "SignalClusterLookbackPeriode=2", "SignalClusterGleicheTypenZaehlen=true",
                "SupraClusterAktivieren=true", "SupraLookbackPeriode=3", "SupraMindestanzahl=2", "SupraAbstand=4", "SupraClusterTickOffset=3" }).Concat(settings).ToArray());

        [Fact]
        public void A_supra_cluster_stands_where_clusters_gather_and_is_drawn_as_logo_or_dot()
        {
            var ind = Supra();
            Assert.Equal(new[] { "4 SUPRA Long" }, Kept(ind).Where(s => s.Contains("SUPRA")));
            // Arrow at 97, cluster marker one tick below, supra three ticks below that.
            Assert.Equal(93m, Series(ind, "Supra_Long", 4));
            var ctx = new RenderContext();
            ind.Render(ctx);
            // A line in the logo's colour shows that the logo was drawn.
            Assert.Contains(ctx.Calls, c => c.StartsWith("DrawLine(#FFDC1414"));

            ind = Supra("SupraClusterUseDot=true", "SupraClusterDotSize=10");
            ctx = new RenderContext();
            ind.Render(ctx);
            // Dot mode fills a white ellipse 10 wide and draws no logo lines.
            Assert.Contains(ctx.Calls, c => c.StartsWith("FillEllipse(#FFFFFFFF") && c.Contains("Width=10"));
            Assert.DoesNotContain(ctx.Calls, c => c.StartsWith("DrawLine(#FFDC1414"));
        }

        [Fact]
        public void Supra_needs_enough_clusters_within_its_distance()
        {
            // Only two clusters exist, short of a minimum of 3.
            Assert.DoesNotContain(Kept(Supra("SupraMindestanzahl=3")), s => s.Contains("SUPRA"));
            // Bar 4 closes at 110, 10 above bars 2 and 3. Both clusters still form, but bar 4's
            // cluster lies too far from bar 3's for SupraAbstand=4.
            var far = Run(new[] { Flat(0, 100), Flat(1, 100), Flat(2, 100, 20, 150), Flat(3, 100, 20, 150), Flat(4, 110, 20, 150) },
                NoFilter.Concat(new[] { "Signalparameter.Delta.Threshold=100", "OderDelta=true", "SignalClusterAktivieren=true",
                    "SignalClusterLookbackPeriode=2", "SignalClusterGleicheTypenZaehlen=true", "SupraClusterAktivieren=true",
                    "SupraLookbackPeriode=3", "SupraMindestanzahl=2", "SupraAbstand=4" }).ToArray());
            Assert.Equal(new[] { "3 CLUSTER Long", "4 CLUSTER Long" }, Kept(far).Where(s => s.Contains("CLUSTER")));
            Assert.DoesNotContain(Kept(far), s => s.Contains("SUPRA"));
        }

        [Fact]
        public void The_logo_path_reader_ends_curves_at_their_end_point_and_reads_compact_numbers()
        {
            // The curve's last pair, (10, 0), ends the subpath; its control points do not.
            Assert.Equal(new PointF(10, 0), SvgPathParser.Parse("M0 0C0 10 10 10 10 0").SubPaths[0].Last());
            // A minus sign or a second decimal point starts a new number, and L continues the same
            // subpath.
            Assert.Equal(new[] { new PointF(1, -2.5f), new PointF(.5f, 1), new PointF(-3, -4) }, SvgPathParser.Parse("M1-2.5.5 1L-3-4").SubPaths.Single());
            // Numbers after Z, with no new command before them, are rejected.
            Assert.Throws<FormatException>(() => SvgPathParser.Parse("M0 0L1 1Z2 2"));
        }
    }
}
