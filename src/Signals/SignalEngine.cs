using System;
using System.Collections.Generic;
using System.Linq;
using ATAS_Indikator.Channels;
using ATAS_Indikator.Core.Models;
using ATAS_Indikator.Signals.Sources;
using ATAS_Indikator.UI;

namespace ATAS_Indikator.Signals
{
    /// <summary>
    /// Runs the switched-on sources once per bar (Update, then TryGenerate) and combines them:
    /// UND gives one "AND" signal when every UND source fires in one direction, ODER keeps the
    /// single signals when enough of them fire in one direction. Clusters and supra clusters are
    /// built from what was kept.
    /// </summary>
    public sealed class SignalEngine
    {
        private readonly SignalEngineIndicator _ind;
        private readonly ParameterDefinitions _p;
        private readonly List<(ISignalSource Source, bool Und, bool Oder)> _sources = new();
        private readonly ISignalSource _divergence;
        private readonly List<SignalDto> _signals = new();
        private readonly HashSet<SignalDto> _usedInCluster = new();
        private int _lastBar = -1;

        public SignalEngine(SignalEngineIndicator ind, ParameterDefinitions p, ChannelManager cm)
        {
            _ind = ind;
            _p = p;
            var (o, h, l, c, v, d, t) = (ind.Opens, ind.Highs, ind.Lows, ind.Closes, ind.Volumes, ind.Deltas, ind.Times);
            Add(p.UndVolumen, p.OderVolumen, () => new VolumeSignal(null, p.VolumeParameter, cm, p, o, c, h, l, v, ind.UpperHalfVolumes, ind.LowerHalfVolumes, d, t));
            Add(p.UndOutsidePoc, p.OderOutsidePoc, () => new OutsidePocSignal(null, cm, p, o, h, l, c, v, d, t));
            Add(p.UndDelta, p.OderDelta, () => new DeltaSignal(null, p.DeltaParameter, cm, p, o, h, l, c, v, d, t));
            Add(p.UndDeltaTurnaroundSignal, p.OderDeltaTurnaroundSignal, () => new DeltaTurnaroundSignal("DeltaTurnaround", cm, p, o, h, l, c, v, d, t));
            Add(p.UndExhaustion, p.OderExhaustion, () => new ExhaustionSignal(null, p.ExhaustionParameter, cm, p, o, h, l, c, ind.UpperHalfVolumes, ind.LowerHalfVolumes));
            Add(p.UndImbalance, p.OderImbalance, () => new ImbalanceSignal(null, p.ImbalanceParameter, cm, p, o, h, l, c, v, d, t));
            Add(p.UndAbsorption, p.OderAbsorption, () => new AbsorptionSignal(null, p.AbsorptionParameter, cm, p, o, h, l, c, ind.LowerZoneBids, ind.LowerZoneAsks, ind.UpperZoneBids, ind.UpperZoneAsks));
            Add(p.UndBidAskRatio, p.OderBidAskRatio, () => new BidAskVolumeRatioSignal(null, p.BidAskVolumeRatioParameter, cm, p, o, h, l, c, v, d, t));
            Add(p.UndCumulativeDelta, p.OderCumulativeDelta, () => new CumulativeDeltaSignal(null, p.CumulativeDeltaParameter, cm, p, o, h, l, c, v, d, t));
            // The divergence source checks its own switch.
            _divergence = new DeltaDivergenceSignal(p, cm, c, h, l, d);
        }

        private void Add(bool und, bool oder, Func<ISignalSource> create)
        {
            if (und || oder) _sources.Add((create(), und, oder));
        }

        public IReadOnlyList<SignalDto> Signals => _signals;

        /// <summary>Names of the sources switched on, in creation order.</summary>
        public IEnumerable<string> SourceNames => _sources.Select(s => s.Source.Name);

        /// <summary>
        /// Evaluates a bar once; a bar that is not kept (blocked) still feeds the sources but
        /// keeps no signal.
        /// </summary>
        public void Process(int bar, bool keep)
        {
            if (bar <= _lastBar) return;
            _lastBar = bar;

            var fired = new List<(SignalDto Signal, bool Und, bool Oder)>();
            foreach (var s in _sources)
            {
                s.Source.Update(bar);
                if (s.Source.TryGenerate(bar, out var sig) && sig != null) fired.Add((sig, s.Und, s.Oder));
            }
            _divergence.Update(bar);
            _divergence.TryGenerate(bar, out var divergence);
            if (!keep) return;

            var und = fired.Where(f => f.Und).Select(f => f.Signal).ToList();
            if (und.Count > 0 && und.Count == _sources.Count(s => s.Und) && und.All(s => s.Direction == und[0].Direction))
                Keep(At(bar, "AND", und[0].Direction));

            foreach (var group in fired.Where(f => f.Oder).GroupBy(f => f.Signal.Direction))
                if (group.Count() >= _p.OderMindestsignaleProKerze)
                    foreach (var f in group) Keep(f.Signal);

            if (divergence != null) Keep(divergence);

            if (_p.SignalClusterAktivieren)
                foreach (var direction in new[] { 1, -1 }) DetectCluster(bar, direction);
        }

        private void Keep(SignalDto signal)
        {
            _signals.Add(signal);
            _ind.LogDebugIf(_p.DebugLogging, "[SIGNAL] Bar {0}: {1} {2} @ {3}", signal.BarIndex, signal.Type, signal.Direction > 0 ? "Long" : "Short", signal.Price);
        }

        /// <summary>Signal at the bar's low for long, its high for short.</summary>
        private SignalDto At(int bar, string type, int direction)
            => new SignalDto { BarIndex = bar, Type = type, Direction = direction, Price = direction > 0 ? _ind.Lows[bar] : _ind.Highs[bar] };

        private static bool IsCombined(SignalDto s) => s.Type == "CLUSTER" || s.Type == "SUPRA";

        /// <summary>
        /// A cluster stands where at least SignalClusterMindestanzahl signals of one direction lie
        /// within the last SignalClusterLookbackPeriode candles; without "Gleiche Signaltypen
        /// zählen" each type counts once, with "Unique" no signal counts in two clusters.
        /// </summary>
        private void DetectCluster(int bar, int direction)
        {
            var window = _signals.Where(s => s.Direction == direction && !IsCombined(s)
                                             && s.BarIndex > bar - _p.SignalClusterLookbackPeriode
                                             && !(_p.SignalClusterUnique && _usedInCluster.Contains(s))).ToList();
            int count = _p.SignalClusterGleicheTypenZaehlen ? window.Count : window.Select(s => s.Type).Distinct().Count();
            if (count < _p.SignalClusterMindestanzahl) return;
            if (_p.SignalClusterUnique) _usedInCluster.UnionWith(window);

            var cluster = At(bar, "CLUSTER", direction);
            Keep(cluster);
            if (_ind.SupraClusterAktivieren) DetectSupra(bar, cluster);
        }

        /// <summary>
        /// A supra cluster stands where at least SupraMindestanzahl clusters of one direction,
        /// this one included, lie within SupraLookbackPeriode candles and SupraAbstand ticks of
        /// each other. It is placed SupraClusterTickOffset ticks beyond the cluster marker.
        /// </summary>
        private void DetectSupra(int bar, SignalDto cluster)
        {
            decimal tick = _ind.TickSize, range = _ind.SupraAbstand * tick;
            var prices = _signals.Where(s => s.Type == "CLUSTER" && s.Direction == cluster.Direction
                                             && s.BarIndex > bar - _ind.SupraLookbackPeriode).Select(s => s.Price).ToList();
            int best = prices.Where(low => low <= cluster.Price && cluster.Price <= low + range)
                             .Max(low => prices.Count(x => x >= low && x <= low + range));
            if (best < _ind.SupraMindestanzahl) return;

            // The cluster marker sits SignalClusterAbstand ticks beyond the bar's stacked arrows,
            // as ChannelRenderer places it.
            int dir = cluster.Direction;
            var arrows = _signals.Where(s => s.BarIndex == bar && s.Direction == dir && !IsCombined(s)).ToList();
            decimal markerBase = arrows.Count == 0 ? cluster.Price
                : (dir > 0 ? arrows.Min(s => s.Price) : arrows.Max(s => s.Price))
                  - dir * (_p.AbstandZuKerzen + (arrows.Count - 1) * _p.PfeilAbstand) * tick;
            decimal marker = markerBase - dir * _p.SignalClusterAbstand * tick;
            Keep(new SignalDto { BarIndex = bar, Type = "SUPRA", Direction = dir, Price = marker - dir * _p.SupraClusterTickOffset * tick });
        }
    }
}
