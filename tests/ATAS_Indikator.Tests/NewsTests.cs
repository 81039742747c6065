/*
 * Tests the news guard against a local HTTP feed that serves three events for today. The
 * constructor finds a free port, starts the server there and points NEWS_FEED_URL at it, and
 * Dispose stops the server and clears the variable. Most tests run 5-minute bars from 09:00 with a
 * pre-block of 10 minutes and a post-block of 15 and compare the blocked bars. The rest use
 * NewsService directly to check how a bar is looked up again, how the cache is kept and what
 * happens without a feed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ATAS_Indikator.Guards;
using ATAS_Indikator.Services;
using NewsFeed;
using Xunit;
using static ATAS_Indikator.Tests.TestData;

namespace ATAS_Indikator.Tests
{
    /// <summary>Starts the feed stand-in on loopback and points the news service at it.</summary>
    public sealed class NewsTests : IDisposable
    {
        private static readonly DateTime Today = DateTime.Today;
        private readonly NewsFeedServer _server;

        public NewsTests()
        {
            // Binding to port 0 lets the OS pick a free port. The listener is stopped at once so
            // the server can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Bar times after 09:00: 10:00 is bar 12, 10:40 is bar 20 and 09:20 is bar 4.
            _server = new NewsFeedServer(new[]
            {
                new FeedEvent { Time = Today.AddHours(10), Country = "US", Impact = "High", Title = "Nonfarm Payrolls" },
                new FeedEvent { Time = Today.AddHours(10).AddMinutes(40), Country = "US", Impact = "Medium", Title = "ISM" },
                new FeedEvent { Time = Today.AddHours(9).AddMinutes(20), Country = "DE", Impact = "High", Title = "ifo" },
            }, $"http://127.0.0.1:{port}/");
            _server.Start();
            Environment.SetEnvironmentVariable("NEWS_FEED_URL", $"http://127.0.0.1:{port}");
        }

        public void Dispose()
        {
            _server.Dispose();
            Environment.SetEnvironmentVariable("NEWS_FEED_URL", null);
        }

        /// <summary>Today's bars from 09:00 every 5 minutes, each with a long delta signal.</summary>
        private static SignalEngineIndicator RunToday(params string[] settings)
        {
            var candles = Enumerable.Range(0, 24).Select(i => Bar(Today.AddHours(9).AddMinutes(5 * i), 100, 101, 99, 100, (100, 20, 150)));
            var ind = Run(candles, NoFilter.Concat(new[] { "Signalparameter.Delta.Threshold=100", "OderDelta=true", "GuardsAktivieren=true", "GuardTime=true",
                "GuardNewsEnabled=true", "GuardNewsHighImpact=true", "GuardNewsPreBlockMinutes=10", "GuardNewsPostBlockMinutes=15" }).Concat(settings).ToArray());
            // The indicator is disposed before any assert, and its blocked bars and signals stay
            // readable afterwards.
            ind.Dispose();
            return ind;
        }

        private static int[] Blocked(SignalEngineIndicator ind)
        {
            Assert.All(ind.BlockedBars.Values, v => Assert.Equal("NewsGuard", v));
            Assert.All(ind.BlockedBars.Keys, bar => Assert.DoesNotContain(ind.Signals, s => s.BarIndex == bar));
            return ind.BlockedBars.Keys.OrderBy(b => b).ToArray();
        }

        [Fact]
        public void News_guard_blocks_from_pre_to_post_minutes_around_a_high_impact_event()
        {
            // The US high-impact event at 10:00 blocks from 09:50 to 10:15, which are bars 10 to
            // 15 with both ends included. The German event is not blocked by default.
            Assert.Equal(new[] { 10, 11, 12, 13, 14, 15 }, Blocked(RunToday()));
        }

        [Fact]
        public void Impact_and_country_switches_select_the_events()
        {
            // The medium US event at 10:40 adds bars 18 to 23, from 10:30 to 10:55.
            Assert.Equal(new[] { 10, 11, 12, 13, 14, 15, 18, 19, 20, 21, 22, 23 }, Blocked(RunToday("GuardNewsMediumImpact=true")));
            // A list in lower case with a space after the comma still selects both countries, and
            // the German event at 09:20 adds bars 2 to 7, from 09:10 to 09:35.
            Assert.Equal(new[] { 2, 3, 4, 5, 6, 7, 10, 11, 12, 13, 14, 15 }, Blocked(RunToday("GuardNewsMonitoredCountries=us, de")));
            Assert.Empty(Blocked(RunToday("GuardNewsHighImpact=false")));
        }

        private static NewsService LoadedService()
        {
            var service = new NewsService(string.Empty);
            service.StartAutoUpdate(60);
            // Waits up to 5 s for the first load, so the tests below start with a filled cache.
            Assert.True(SpinWait.SpinUntil(() => service.IsCacheReady, 5000));
            return service;
        }

        [Fact]
        public void A_bar_earlier_than_the_last_lookup_is_looked_up_again()
        {
            using var service = LoadedService();
            var times = new List<DateTime> { Today.AddHours(10).AddMinutes(30), Today.AddHours(10).AddMinutes(5) };
            var guard = new NewsGuard(new NewsGuardParameters { Enabled = true, PreBlockMinutes = 10, PostBlockMinutes = 15 }, times, service);
            // The later bar is looked up first: 10:30 is 30 minutes after the 10:00 event, which
            // is past the post-block.
            Assert.False(guard.IsActive(0));
            // At 10:05 the bar falls inside 09:50–10:15, so the earlier time must be checked again
            // rather than answered from the first lookup.
            Assert.True(guard.IsActive(1));
        }

        [Fact]
        public void A_failed_refresh_of_an_old_cache_keeps_its_events()
        {
            using var service = LoadedService();
            // The cache is more than ten minutes old and the feed is gone.
            typeof(NewsService).GetField("_lastUpdate", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(service, DateTime.MinValue);
            _server.Dispose();
            // The two US events, at 10:00 and 10:40, are still returned from the cache.
            Assert.Equal(2, service.GetUpcomingEventsAsync(new[] { "US" }).GetAwaiter().GetResult().Count);
        }

        [Fact]
        public void Without_the_feed_nothing_is_blocked_and_nothing_hangs()
        {
            _server.Dispose();
            var watch = Stopwatch.StartNew();
            Assert.Empty(Blocked(RunToday()));
            // A time limit of 8 s checks that a missing feed does not stall the run.
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(8), $"took {watch.Elapsed}");
        }
    }
}
