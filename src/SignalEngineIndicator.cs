using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using ATAS.Indicators;
using ATAS_Indikator.Channels;
using ATAS_Indikator.Core.Models;
using ATAS_Indikator.CrossMarket;
using ATAS_Indikator.Guards;
using ATAS_Indikator.Rendering;
using ATAS_Indikator.Rendering.CrossMarket;
using ATAS_Indikator.Rendering.Guards;
using ATAS_Indikator.Rendering.Legend;
using ATAS_Indikator.Services;
using ATAS_Indikator.Signals;
using ATAS_Indikator.UI;
using OFT.Rendering.Context;
using Utils.Common.Logging;

namespace ATAS_Indikator
{
    /// <summary>
    /// Main indicator the platform loads: keeps the per-bar lists, runs channels, signal engine
    /// and guards once per bar, and draws the channel area, supra clusters and the panels.
    /// </summary>
    public partial class SignalEngineIndicator : ExtendedIndicator, ILegendDataSource, IGuardDataSource
    {
        private readonly ParameterDefinitions _p = new();

        // Per-bar lists, held by reference by sources, guards and renderers.
        internal readonly List<decimal> Opens = new(), Highs = new(), Lows = new(), Closes = new(), Volumes = new(), Deltas = new();
        internal readonly List<decimal> UpperHalfVolumes = new(), LowerHalfVolumes = new();
        internal readonly List<decimal> LowerZoneBids = new(), LowerZoneAsks = new(), UpperZoneBids = new(), UpperZoneAsks = new();
        internal readonly List<decimal> Pocs = new(), Vahs = new(), Vals = new(), Vwaps = new();
        internal readonly List<DateTime> Times = new();

        private readonly ChannelManager _channelManager;
        private readonly CrossMarketSettings _crossMarket;
        private readonly List<IChartRenderer> _renderers = new();
        private ChannelRenderer _channelRenderer;
        private SignalEngine _engine;
        private GuardManager _guardManager = new();
        private readonly List<ISignalGuard> _guards = new();
        private readonly Dictionary<int, string> _blockedBars = new();
        private NewsService _newsService;
        private readonly ValueDataSeries _vwapSeries = new("VWAP");

        // Previous session (calendar day) levels for the volume guard.
        private readonly SortedDictionary<decimal, decimal> _sessionProfile = new();
        private DateTime _sessionDay;
        private DateTime _crossMarketSignalUtc = DateTime.MinValue;
        private (decimal Poc, decimal Vah, decimal Val, decimal Vwap) _previousSession;

        public SignalEngineIndicator()
        {
            _p.SetOnChangeAction(RecalculateValues);
            _channelManager = new ChannelManager(_p, Closes, TickSize);
            _crossMarket = new CrossMarketSettings(_p);
            DataSeries.Add(_vwapSeries);
            _engine = new SignalEngine(this, _p, _channelManager);

            Und = new UndSignalGroup(_p, RecalculateValues);
            Oder = new OderSignalGroup(_p, RecalculateValues);
            Signalparameter = new SignalParameterGroup(_p);
            Zeitsperre = new TimeGuardGroup(_p, RecalculateValues);
            AtrSperre = new AtrGuardGroup(_p, RecalculateValues);
            Volumensperren = new VolumeGuardGroup(_p, RecalculateValues);
            HighlightYSperre = new HighlightYGuardGroup(_p, RecalculateValues);
            CrossMarketSender = new CrossMarketSenderGroup(_p, RecalculateValues);
            CrossMarketEmpfaenger = new CrossMarketEmpfaengerGroup(_p, RecalculateValues);

            _renderers.Add(new ChannelAreaRenderer(this, _channelManager, _p.Kanal1, _p));
            _renderers.Add(new SupraClusterRenderer(this, _engine));
            _renderers.Add(new LegendRenderer(this, this));
            _renderers.Add(new GuardStatusRenderer(this, this, _crossMarket));
            _renderers.Add(new CrossMarketStatusRenderer(this, _crossMarket, Times));

            ShowAgbDialogIfNeeded();
        }

        /// <summary>Windows target only: shows the terms dialog while it was not accepted.</summary>
        partial void ShowAgbDialogIfNeeded();

        // --- Settings ---
        /// <summary>All settings; the groups below show parts of it.</summary>
        [Display(Name = "Einstellungen", Order = 1)]
        public ParameterDefinitions Parameters => _p;
        [Display(Name = "Kanal 1", GroupName = "Kanäle", Order = 10)]
        public ChannelSettingsNoToggle Kanal1 => _p.Kanal1;
        [Display(Name = "Kanal 2", GroupName = "Kanäle", Order = 20)]
        public ChannelSettingsMinimal Kanal2 => _p.Kanal2;
        [Display(Name = "Kanal 3", GroupName = "Kanäle", Order = 30)]
        public ChannelSettingsMinimal Kanal3 => _p.Kanal3;
        [Display(Name = "UND", GroupName = "Signale", Order = 40)]
        public UndSignalGroup Und { get; }
        [Display(Name = "ODER", GroupName = "Signale", Order = 41)]
        public OderSignalGroup Oder { get; }
        [Display(Name = "Signalparameter", GroupName = "Signale", Order = 42)]
        public SignalParameterGroup Signalparameter { get; }
        [Display(Name = "Zeitsperre", GroupName = "Signalsperren", Order = 50)]
        public TimeGuardGroup Zeitsperre { get; }
        [Display(Name = "ATR-Sperre", GroupName = "Signalsperren", Order = 51)]
        public AtrGuardGroup AtrSperre { get; }
        [Display(Name = "Volumensperren", GroupName = "Signalsperren", Order = 52)]
        public VolumeGuardGroup Volumensperren { get; }
        [Display(Name = "Highlight-Y-Sperre", GroupName = "Signalsperren", Order = 53)]
        public HighlightYGuardGroup HighlightYSperre { get; }
        [Display(Name = "Sender", GroupName = "Cross-Market", Order = 60)]
        public CrossMarketSenderGroup CrossMarketSender { get; }
        [Display(Name = "Empfänger", GroupName = "Cross-Market", Order = 61)]
        public CrossMarketEmpfaengerGroup CrossMarketEmpfaenger { get; }

        private bool _supraClusterAktivieren;
        private int _supraLookbackPeriode = 10, _supraMindestanzahl = 2, _supraAbstand = 10;

        [Display(Name = "Supra Cluster aktivieren", GroupName = "Supra Cluster", Order = 10)]
        public bool SupraClusterAktivieren { get => _supraClusterAktivieren; set { _supraClusterAktivieren = value; RecalculateValues(); } }
        [Display(Name = "Lookback Periode", GroupName = "Supra Cluster", Order = 20)]
        public int SupraLookbackPeriode { get => _supraLookbackPeriode; set { _supraLookbackPeriode = Math.Max(1, value); RecalculateValues(); } }
        [Display(Name = "Mindestanzahl Cluster", GroupName = "Supra Cluster", Order = 30)]
        public int SupraMindestanzahl { get => _supraMindestanzahl; set { _supraMindestanzahl = Math.Max(1, value); RecalculateValues(); } }
        [Display(Name = "Maximaler Abstand (Ticks)", GroupName = "Supra Cluster", Order = 40)]
        public int SupraAbstand { get => _supraAbstand; set { _supraAbstand = Math.Max(0, value); RecalculateValues(); } }
        [Display(Name = "Farbe", GroupName = "Supra Cluster", Order = 50)]
        public System.Drawing.Color SupraClusterFarbe { get; set; } = System.Drawing.Color.FromArgb(220, 20, 20);
        [Display(Name = "Größe (px)", GroupName = "Supra Cluster", Order = 60)]
        public int SupraClusterGroesse { get; set; } = 120;
        [Display(Name = "Punkt statt Logo", GroupName = "Supra Cluster", Order = 70)]
        public bool SupraClusterUseDot { get; set; }
        [Display(Name = "Punktgröße (px)", GroupName = "Supra Cluster", Order = 80)]
        public int SupraClusterDotSize { get; set; } = 8;
        [Display(Name = "Punktfarbe", GroupName = "Supra Cluster", Order = 90)]
        public System.Drawing.Color SupraClusterDotColor { get; set; } = System.Drawing.Color.White;

        // --- Results for the host ---
        /// <summary>Signals kept so far (after guards).</summary>
        public IReadOnlyList<SignalDto> Signals => _engine.Signals;

        /// <summary>Blocked bars with the names of the guards that blocked them.</summary>
        public IReadOnlyDictionary<int, string> BlockedBars => _blockedBars;

        // --- Calculation ---
        /// <summary>
        /// Called once per bar, and again for every bar from 0 on after a settings change; bar 0
        /// rebuilds channels, guards and engine.
        /// </summary>
        protected override void OnCalculate(int bar, decimal value)
        {
            if (bar == 0) Rebuild();
            ReadCandle(bar);

            bool blocked = _guardManager.HasGuards && _guardManager.IsBlocked(bar);
            if (blocked) _blockedBars[bar] = string.Join(", ", _guards.Where(g => g.IsActive(bar)).Select(g => g.Name));
            else _blockedBars.Remove(bar);

            // A receiver keeps its own signals only while the sender's release is open.
            var now = CrossMarketNow(bar);
            CountDownCrossMarket(now);
            bool released = !_crossMarket.IstEmpfaenger || _crossMarket.IstSender || CrossMarketBus.GetOpen();
            _engine.Process(bar, !blocked && released);
            if (_crossMarket.IstSender && _engine.Signals.Count > 0 && _engine.Signals[^1].BarIndex == bar)
                CrossMarketBus.NotifySignal(now, bar);

            if (blocked) _channelRenderer.RenderBlocked(bar);
            else _channelRenderer.Render(bar);
            // "VWAP anzeigen": the previous session's VWAP, the level "VWAP sperren" blocks at.
            _vwapSeries[bar] = _p.VwapAnzeigen ? Vwaps[bar] : 0m;
        }

        /// <summary>
        /// The status panel's time base: the wall clock for a bar within 5 minutes of it, else
        /// the bar's time.
        /// </summary>
        private DateTime CrossMarketNow(int bar)
        {
            var barUtc = Times[bar].ToUniversalTime();
            var now = DateTime.UtcNow;
            return Math.Abs((now - barUtc).TotalMinutes) < 5 ? now : barUtc;
        }

        /// <summary>
        /// The receiver counts its window in its own candles with its own settings (KerzenZaehler
        /// names the receiver's side): a new sender signal on the bus starts it at this bar with
        /// AnzahlKerzen candles, each later bar counts it down, and the release closes when the
        /// candle window is used up or the time window has passed.
        /// </summary>
        private void CountDownCrossMarket(DateTime now)
        {
            bool zaehlt = _crossMarket.IstEmpfaenger && _crossMarket.KerzenZaehler == KerzenZaehlerModus.ImEmpfaenger;
            if (!zaehlt || !CrossMarketBus.GetOpen()) return;
            if (CrossMarketBus.LastSignalUtc != _crossMarketSignalUtc)
            {
                _crossMarketSignalUtc = CrossMarketBus.LastSignalUtc;
                CrossMarketBus.SetRemainingBars(_crossMarket.AnzahlKerzen);
            }
            else if (_crossMarket.KerzenfensterAktiv) CrossMarketBus.SetRemainingBars(CrossMarketBus.RemainingBars - 1);
            if ((_crossMarket.KerzenfensterAktiv && CrossMarketBus.RemainingBars == 0)
                || (_crossMarket.ZeitfensterAktiv && (now - CrossMarketBus.LastSignalUtc).TotalSeconds >= _crossMarket.ZeitfensterSek))
                CrossMarketBus.SetOpen(false);
        }

        private void Rebuild()
        {
            _channelManager.Rebuild(TickSize);
            _channelRenderer ??= new ChannelRenderer(this, _channelManager, _p, TickSize);
            BuildGuards();
            _blockedBars.Clear();
            _sessionProfile.Clear();
            _sessionDay = default;
            _previousSession = default;
            _engine = new SignalEngine(this, _p, _channelManager);
            _channelRenderer.ClearArrowSeries();
            _channelRenderer.SetSignalEngine(_engine);
            _channelRenderer.UpdateClusterColors();
        }

        private void BuildGuards()
        {
            _guardManager = new GuardManager();
            _guards.Clear();
            if (!_p.GuardsAktivieren) return;
            if (_p.GuardTime)
            {
                AddGuard(new TimeGuard(_p, Times));
                if (_p.GuardSessionUs || _p.GuardSessionEuro) AddGuard(new SessionGuard(_p, Times, Instrument));
                if (_p.GuardNewsEnabled) AddGuard(new NewsGuard(NewsParameters(), Times, GetNewsService(), this, _p.DebugLogging));
            }
            if (_p.GuardAtr) AddGuard(new AtrGuard(_p, Highs, Lows, Closes, Times));
            if (_p.GuardVolume) AddGuard(new VolumeGuard(this, _p, Closes, Pocs, Vahs, Vals, Vwaps, TickSize));
            if (_p.GuardHighlightY) AddGuard(new HighlightYGuard(this, _p, Closes, Times));
            if (_p.DivergenceEnable && _p.DivergenceBlockTrades) AddGuard(new DeltaDivergenceGuard(_p, Closes, Deltas));
        }

        private void AddGuard(ISignalGuard guard)
        {
            _guards.Add(guard);
            _guardManager.Add(guard);
        }

        private NewsGuardParameters NewsParameters() => new()
        {
            Enabled = _p.GuardNewsEnabled,
            HighImpactNewsBlock = _p.GuardNewsHighImpact,
            MediumImpactNewsBlock = _p.GuardNewsMediumImpact,
            LowImpactNewsBlock = _p.GuardNewsLowImpact,
            PreBlockMinutes = _p.GuardNewsPreBlockMinutes,
            PostBlockMinutes = _p.GuardNewsPostBlockMinutes,
            MonitoredCountries = _p.GuardNewsMonitoredCountries,
            ApiKey = _p.GuardNewsApiKey,
            UpdateIntervalMinutes = _p.GuardNewsUpdateIntervalMinutes
        };

        /// <summary>
        /// The news service is started once and kept across recalculations. Its first load is
        /// awaited (10 s at most; every load ends with a "[NEWS-SERVICE] Cache" log line), so
        /// that the bars already there are checked against the calendar.
        /// </summary>
        private NewsService GetNewsService()
        {
            if (_newsService != null) return _newsService;
            var loaded = new ManualResetEventSlim();
            _newsService = new NewsService(_p.GuardNewsApiKey ?? string.Empty, msg =>
            {
                this.LogInfoIf(_p.DebugLogging, msg);
                if (msg.StartsWith("[NEWS-SERVICE] Cache")) loaded.Set();
            });
            _newsService.StartAutoUpdate(_p.GuardNewsUpdateIntervalMinutes);
            loaded.Wait(TimeSpan.FromSeconds(10));
            return _newsService;
        }

        /// <summary>
        /// Copies the candle into the per-bar lists: the volume in the upper and lower half of the
        /// candle (a level on the middle counts half to each), and the previous session's POC,
        /// value area and VWAP.
        /// </summary>
        private void ReadCandle(int bar)
        {
            var c = GetCandle(bar);
            Set(Opens, bar, c.Open); Set(Highs, bar, c.High); Set(Lows, bar, c.Low); Set(Closes, bar, c.Close);
            Set(Volumes, bar, c.Volume); Set(Deltas, bar, c.Delta); Set(Times, bar, c.Time);

            decimal mid = (c.High + c.Low) / 2m, upper = 0m, lower = 0m;
            foreach (var level in c.Levels)
            {
                if (level.Price > mid) upper += level.Volume;
                else if (level.Price < mid) lower += level.Volume;
                else { upper += level.Volume / 2m; lower += level.Volume / 2m; }
            }
            Set(UpperHalfVolumes, bar, upper); Set(LowerHalfVolumes, bar, lower);

            // Absorption zones at the candle's ends: the outer half or third of the range.
            decimal zone = (c.High - c.Low) / (_p.AbsorptionParameter.KerzenZone == PositionZone.Drittel ? 3m : 2m);
            var lowerZone = c.Levels.Where(x => x.Price <= c.Low + zone).ToList();
            var upperZone = c.Levels.Where(x => x.Price >= c.High - zone).ToList();
            Set(LowerZoneBids, bar, lowerZone.Sum(x => x.Bid)); Set(LowerZoneAsks, bar, lowerZone.Sum(x => x.Ask));
            Set(UpperZoneBids, bar, upperZone.Sum(x => x.Bid)); Set(UpperZoneAsks, bar, upperZone.Sum(x => x.Ask));

            if (c.Time.Date != _sessionDay)
            {
                if (_sessionProfile.Count > 0) _previousSession = SessionLevels(_sessionProfile);
                _sessionProfile.Clear();
                _sessionDay = c.Time.Date;
            }
            foreach (var level in c.Levels)
                _sessionProfile[level.Price] = _sessionProfile.GetValueOrDefault(level.Price) + level.Volume;
            Set(Pocs, bar, _previousSession.Poc); Set(Vahs, bar, _previousSession.Vah);
            Set(Vals, bar, _previousSession.Val); Set(Vwaps, bar, _previousSession.Vwap);
        }

        /// <summary>
        /// POC (the price with most volume), the value area holding 70 % of the volume, grown from
        /// the POC towards the larger neighbouring level, and the VWAP of a session profile.
        /// </summary>
        internal static (decimal Poc, decimal Vah, decimal Val, decimal Vwap) SessionLevels(SortedDictionary<decimal, decimal> profile)
        {
            var prices = profile.Keys.ToList();
            var volumes = profile.Values.ToList();
            decimal total = volumes.Sum();
            if (total <= 0m) return default;
            int poc = volumes.IndexOf(volumes.Max());
            int lo = poc, hi = poc;
            decimal inArea = volumes[poc];
            while (inArea < total * 0.7m)
            {
                decimal below = lo > 0 ? volumes[lo - 1] : -1m, above = hi < prices.Count - 1 ? volumes[hi + 1] : -1m;
                if (above >= below) inArea += volumes[++hi];
                else inArea += volumes[--lo];
            }
            decimal vwap = prices.Zip(volumes, (p, v) => p * v).Sum() / total;
            return (prices[poc], prices[hi], prices[lo], vwap);
        }

        private static void Set<T>(List<T> list, int bar, T value)
        {
            if (bar < list.Count) list[bar] = value;
            else list.Add(value);
        }

        /// <summary>Price updates of the last bar go to the intrabar guards.</summary>
        protected override void OnNewPrice(int bar, decimal price) => _guardManager.UpdateTick(bar, price);

        protected override void OnRender(RenderContext context, DrawingLayouts layout)
        {
            foreach (var renderer in _renderers) renderer.Render(context, layout);
        }

        protected override void OnDispose() => _newsService?.Dispose();

        /// <summary>
        /// One legend entry per signal source switched on, in the colour of that type's arrows
        /// (before the first bar, when there are no arrows yet, in the legend's own colour).
        /// </summary>
        IReadOnlyList<LegendEntry> ILegendDataSource.GetActiveEntries()
            => _engine.SourceNames.Select(name =>
            {
                var c = _channelRenderer?.GetColorBySignalType(name) ?? LegendRenderer.ToMediaColor(name);
                return new LegendEntry(name, System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B));
            }).ToList();

        /// <summary>One entry per guard built, blocked or free at the last bar.</summary>
        IReadOnlyList<GuardEntry> IGuardDataSource.GetActiveGuards()
        {
            int last = CurrentBar - 1;
            return _guards.Select(g => new GuardEntry(g.Name, _guardManager.IsGuardActive(g.Name, last))).ToList();
        }
    }
}
